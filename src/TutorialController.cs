/*
 * Runs the tutorial as a linear state machine. step starts at 0, and each event handler advances
 * it only when step equals the value that handler expects. On advancing, a handler enables the
 * next Interactable, moves the pointers and starts that stage's dialog. Events arriving at any
 * other step are ignored, so out-of-order actions have no effect. After the last process finishes,
 * FinishTutorial plays the final dialog, fades and loads the Main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    public Text whiteBoardText;
    public GameObject hintClipboard;
    public GameObject[] draconium;

    public DialogController dialogController;
    public Dialog[] dialogs;
    public Dialog wrongCodeDialog;
    /// <summary>
    /// Each handler raises step by one, and the dialog it starts has the same index as the new step
    /// value: step 0 to 1 plays dialogs[1], and so on through dialogs[10]. Together with dialogs[0]
    /// at start and dialogs[11] for the clipboard, the array needs twelve entries.
    /// </summary>
    private int step = 0;
    public GameObject pointerIngredient;
    public GameObject pointerDestillator;
    public GameObject pointerBioreaktor;
    public GameObject pointerFaucet;
    public GameObject pointerMicrowave;
    public Interactable destillator;
    public Interactable bioreactor;
    public Interactable microwave;
    public Interactable faucet;
    public Interactable keypad;
    public Fade fade;
    private bool pickedUpClipboard = false;
    private int stage = 1;

    private void Start()
    {
        foreach(GameObject draconiumObject in draconium)
        {
            draconiumObject.SetActive(false);
        }
        if (hintClipboard)
        {
            hintClipboard.SetActive(false);
        }

        pointerIngredient.SetActive(true);
        pointerDestillator.SetActive(false);
        pointerBioreaktor.SetActive(false);
        pointerFaucet.SetActive(false);
        pointerMicrowave.SetActive(false);

        //interactables can be used
        destillator.CanBeUsed = true;
        // Only the distiller starts usable; the other machines unlock as their steps are reached.
        bioreactor.CanBeUsed = false;
        microwave.CanBeUsed = false;
        faucet.CanBeUsed = false;
        keypad.CanBeUsed = false;

        dialogController.mute = false;
        dialogController.StartDialog(dialogs[0]);
    }

    void Update()
    {

    }

    //called by button in HUD Interface
    public void KeypadConfirm()
    {
        Processor bioreaktorProcessor = bioreactor.GetComponent<Processor>();

        // The entered code is compared with a fixed string; on a mismatch the wrong-code dialog
        // plays and the entered code is cleared.
        if (bioreaktorProcessor.Code == "7283")
        {
            bioreaktorProcessor.Process();
        }
        else
        {
            dialogController.StartDialog(wrongCodeDialog);
            bioreaktorProcessor.Code = string.Empty;
        }
    }

    public void PickUpFirstIngridient()
    {
        dialogController.mute = false;

        if (step == 0)
        {
            step++;
            pointerIngredient.SetActive(false);
            pointerDestillator.SetActive(true);

            dialogController.StartDialog(dialogs[1]);
        }
    }

    public void PickUpClipboard()
    {
        // The clipboard dialog plays once, and only while at step 6.
        if (step == 6 && !pickedUpClipboard)
        {
            pickedUpClipboard = true;
            dialogController.StartDialog(dialogs[11]);
        }
    }

    public void OnUseDestillator()
    {
        if (step == 1)
        {
            step++;

            faucet.CanBeUsed = true;
            pointerFaucet.SetActive(true);
            pointerDestillator.SetActive(false);

            dialogController.StartDialog(dialogs[2]);
        }
        //player had already closed hose once, is supposed to use destillator now
        else if (step == 2)
        {
            // Reached only after OnProcesStart at step 2 has disabled the faucet.
            step++;

            dialogController.StartDialog(dialogs[3]);
        }
    }

    public void OnProcessFinish()
    {
        //wait until player takes destillatewater to bioreactor
        if (step == 4)
        {
            step++;

            destillator.CanBeUsed = false;
            Debug.Log(destillator.CanBeUsed);
            bioreactor.CanBeUsed = true;
            pointerBioreaktor.SetActive(true);

            dialogController.StartDialog(dialogs[5]);
        }
        //player has adjusted temp, process is finished --> pointer to fluid transferer
        else if (step == 7)
        {
            step++;

            bioreactor.CanBeUsed = false;
            microwave.CanBeUsed = true;
            pointerMicrowave.SetActive(true);

            dialogController.StartDialog(dialogs[8]);
        }
        //player picks up Draconium from microwave, start ending cutscene
        else if (step == 9)
        {
            step++;
            microwave.CanBeUsed = false;
            // step becomes 10, so later events match no branch.
            StartCoroutine(FinishTutorial());
        }
    }

    public void OnProcesStart()
    {
        //player turned faucet, use destillator
        if (step == 2)
        {
            // Step 2 only disables the faucet here; the advance to step 3 comes from
            // OnUseDestillator.
            faucet.CanBeUsed = false;
        }
        //Step 3 is represented in OnUseDestillator()
        //player started Destillator, explain to use bioreactor now
        else if (step == 3)
        {
            step++;

            dialogController.StartDialog(dialogs[4]);
        }
        //step 4 in OnProcessFinish()
        //step 5 in OnUseBioreaktor()
        //player starts processor, come back to keypad
        else if (step == 6)
        {
            step++;
            // The keypad is locked again once the bioreactor process starts.
            keypad.CanBeUsed = false;

            dialogController.StartDialog(dialogs[7]);
        }
        //player started temp regulation, explain fluid transferer
        else if (step == 8)
        {
            step++;
            pointerMicrowave.SetActive(false);

            dialogController.StartDialog(dialogs[9]);
        }
    }

    //step 5
    public void OnUseBioreaktor()
    {
        if (step == 5)
        {
            step++;
            keypad.CanBeUsed = true;
            dialogController.StartDialog(dialogs[6]);
        }
    }

    /// <summary>
    /// Plays dialogs[10] to its end before fading, so the scene changes only after both have
    /// finished.
    /// </summary>
    IEnumerator FinishTutorial()
    {
        //final dialog
        yield return dialogController.Play(dialogs[10]);

        //fade to black
        fade.gameObject.SetActive(true);
        yield return fade.FadeIn();

        //switch to main scene
        StartMainGame();
    }

    // switch to main game, triggerd by HUD button
    public void StartMainGame()
    {
        SceneManager.LoadScene("Main");
    }

    public void PrintWhiteboard_2()
    {
    }

    public void PrintWhiteboard_3()
    {
    }

    public void PrintWhiteboard_4()
    {
    }

    public void PrintWhiteboard_5()
    {
    }

    public void PrintWhiteboard_6()
    {
    }
}
