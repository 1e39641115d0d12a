/*
 * Drives one play session. It wires the shrink-minimum event to losing and the solution event to
 * winning, then runs an intro sequence: fade, processor speeds scaled by difficulty, an optional
 * dialog, then shrinking. It also manages pause, cursor locking and the end-of-game overlays.
 * Pause state, cursor lock and whichever object pauseOverlay refers to are shared: Win and
 * GameOver point pauseOverlay at their own overlay, and Escape closes those overlays through
 * ContinueGame. Statistics are saved when the game ends and are shown later through
 * ShowStatistics.
 */
using System.Collections;
using System.Collections.Generic;
using AudioBuilder;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Characters.FirstPerson;

public class GameController : MonoBehaviour
{
    //----------ASSIGN VIA INSPECTOR-------------

    public Dialog startDialog;
    public Dialog winDialog;
    public Dialog loseDialog;
    private Shrinking shrinking;
    public Fade fade;
    private AudioSource audioSource;
    public GameObject pauseOverlay;
    public GameObject sandboxOverlay;
    public GameObject gameOverOverlay;
    public GameObject gameWonOverlay;
    public GameObject hudGameObject;
    public TextMeshProUGUI finalSizeLabel; 

    public FirstPersonController fpc;
    /// <summary>
    /// Start divides each processor's standardTime by the difficulty's processorSpeedMultiplier; a
    /// multiplier of 2 turns a 10 s standard time into 5 s.
    /// </summary>
    public Processor[] processors;

    public float soundMultiplier = 1f;
    public bool isPaused = false;

    public GameConfig config;
    public ConfigController configController;
    public StatisticsController statisticsController;

    /// <summary>
    /// Set while paused, so LockCursor shows the cursor even when cursorIsLocked is true.
    /// </summary>
    private bool showCursorForMenu;
    /// <summary>
    /// The requested lock state, kept apart from the actual Cursor state so that UpdateLockCursor
    /// can reapply it.
    /// </summary>
    private bool cursorIsLocked = false;
    private bool gameIsOver;
    /// <summary>
    /// Accumulates scaled deltaTime, so it does not advance while timeScale is 0.
    /// </summary>
    private float timer; //Timer to measure how long player is playing
    private DataService dataService;

    //--------GENERAL SETUP--------------
    void Awake()
    {
        shrinking = FindObjectOfType<Shrinking>();
        // Registered in Awake so the lose path exists before Start begins shrinking.
        shrinking.onMinimumReached.AddListener(OnLose);
        audioSource = GetComponent<AudioSource>();

        SolutionProcessor solutionProcessor = FindObjectOfType<SolutionProcessor>();
        if (solutionProcessor)
        {
            solutionProcessor.onSolutionFound.AddListener(OnWin);
        }

        // timeScale carries over between scene loads, so a session left while paused would
        // otherwise start frozen.
        Time.timeScale = 1;
        LockCursor(true);

        if (sandboxOverlay)
        {
            sandboxOverlay.SetActive(false);
        }

        if (pauseOverlay)
        {
            pauseOverlay.SetActive(false);
        }

        if (gameOverOverlay)
        {
            gameOverOverlay.SetActive(false);
        }
    }

    /// <summary>
    /// Runs as a coroutine so the intro is spaced out: apply controls, fade out, scale processor
    /// speeds, wait 1 s, start the dialog, wait 5 s more, then start shrinking. The waits use
    /// scaled time, so pausing during the intro also delays shrinking.
    /// </summary>
    private IEnumerator Start()
    {
        if (!config)
        {
            Debug.LogError("GameConfig isnt set up in GameController");    
        }

        configController.ApplyCustomControls();

        // In sandbox mode the sandbox panel serves as the pause overlay, so Escape opens it.
        if (config.sandboxMode && sandboxOverlay)
        {
            pauseOverlay = sandboxOverlay;
        }

        // Dialogs play only outside sandbox mode; otherwise the dialog controller is muted.
        bool showDialog = config.showDialog && !config.sandboxMode;
        DialogController dia = FindObjectOfType<DialogController>();
        if(dia)
        {
            dia.mute = !showDialog;
        }

        if (fade)
        {
            fade.gameObject.SetActive(true);
            yield return fade.FadeOut();
        }

        if (processors != null && config != null)
        {
            foreach (Processor processor in processors)
            {
                processor.standardTime /= config.GetDifficulty().processorSpeedMultiplier;
            }
        }

        yield return new WaitForSeconds(1f);

        if (dia && showDialog && startDialog)
        {
            dia.StartDialog(startDialog);
        }

        yield return new WaitForSeconds(5f);

        shrinking.StartShrinking();
    }

    void Update()
    {
        // A click reapplies the lock only when the game wants the cursor locked but it has become
        // visible or unlocked.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            if (cursorIsLocked)
            {
                if (Cursor.visible || Cursor.lockState != CursorLockMode.Locked)
                {
                    LockCursor(true);
                }
            }
        }

        if (!gameIsOver)
        {
            timer += Time.deltaTime;
        }

        //for testing shrinking
        if (config.sandboxMode)
        {
            // Digit keys 1 to 9 and then 0 jump shrink progress to 0.0 through 0.9.
            if(Input.GetKeyDown(KeyCode.Alpha1))
            {
                SetProgress(0.0f);
            }
            else if(Input.GetKeyDown(KeyCode.Alpha2))
            {
                SetProgress(0.1f);
            }
            else if(Input.GetKeyDown(KeyCode.Alpha3))
            {
                SetProgress(0.2f);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                SetProgress(0.3f);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                SetProgress(0.4f);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                SetProgress(0.5f);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                SetProgress(0.6f);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                SetProgress(0.7f);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                SetProgress(0.8f);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                SetProgress(0.9f);
            }
        }

        // if player pressed Escape-Key: toggle pause
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TogglePauseOverlay();
        }
    }

    private void SetProgress(float progress)
    {
        shrinking.SetProgress(progress);

        if (sandboxOverlay)
        {
            // Setting the slider value also fires the sandbox controller's scale listener, which
            // applies the same progress again and refreshes its label.
            sandboxOverlay.GetComponent<SandboxController>().scaleSlider.value = progress;
        }
    }

    //-------- LOCK CURSOR for Menue--------------
    public void LockCursor(bool lockCursor)
    {
       // The cursor is shown, and both the player controller and the Interactor are paused,
       // whenever a menu is open or the lock is off. For example, pausing with cursorIsLocked true
       // still gives a visible, unlocked cursor.
       cursorIsLocked = lockCursor;

        //cursor is visible if it is not locked or it is in a menu
        bool cursorVisible = showCursorForMenu || !cursorIsLocked;

        fpc.ChangePaused(cursorVisible);
        fpc.GetComponentInChildren<Interactor>().SetPaused(cursorVisible);

        if (cursorVisible)
        {
            //unlock for UI interaktion
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
        }

       Cursor.visible = cursorVisible;
    }

    //-------- UPDATE CURSOR (in menus) --------------
    public void UpdateLockCursor()
    {
        // Reapplies the last requested lock so that a change to showCursorForMenu takes effect.
        LockCursor(cursorIsLocked);
    }

    private void PauseGame(bool pause)
    {
        isPaused = pause;
        showCursorForMenu = pause;
        UpdateLockCursor();

        // A timeScale of 0 halts scaled time, which also stops the playtime timer and any
        // WaitForSeconds in running coroutines.
        Time.timeScale = pause ? 0 : 1;
    }

    public void TogglePauseOverlay()
    {
        // close statistics overlay if it is open (for Game Over and Win)
        if (statisticsController && statisticsController.gameObject.activeSelf)
        {
            // Saves the config and requests the title scene; scene loading completes later, so the
            // code below still runs this frame.
            ReturnToMenue();
        }

       // close overlay with continue button (restart->close Game Over overlay)
        if ((gameOverOverlay && gameOverOverlay.activeSelf)
            || (gameWonOverlay && gameWonOverlay.activeSelf))
        {
            ContinueGame();
        }
        else
        {
            // pauseOverlay may by now refer to the sandbox panel or to an end overlay that Win or
            // GameOver assigned.
            PauseGame(!isPaused);
            pauseOverlay.SetActive(isPaused);

            // hide HUD if paused
            if (hudGameObject)
            {
                hudGameObject.SetActive(!isPaused);
            }
        }
    }

    //-------- GAME FLOW METHODS--------------

    //WIN
    public void OnWin()
    {
        // The gameIsOver check makes a win or a loss happen only once, and only one of them;
        // sandbox mode ignores both.
        if (!gameIsOver && !config.sandboxMode)
        {
            StartCoroutine(Win());
        }
    }

    //LOSE
    public void OnLose()
    {
        if (!gameIsOver && !config.sandboxMode)
        {
            StartCoroutine(GameOver());
        }
    }

    //WIN STATE
    IEnumerator Win()
    {
        // Set before the dialog plays, and shrinking is stopped, so OnLose or OnWin cannot start a
        // second end sequence meanwhile.
        gameIsOver = true;
        shrinking.shrinkRate = 0;
        SaveStatistics(true); //Save Statistics as won

        // show dialog after it the game was won by the player
        if (winDialog && config.showDialog)
        {
            // Waits for the whole dialog before the 1 s delay and the freeze.
            yield return FindObjectOfType<DialogController>().Play(winDialog);
        }

        yield return new WaitForSeconds(1f);

        //Freeze game
        PauseGame(true);

        if (finalSizeLabel)
        {
            // Scaled by 100 before formatting, the same factor SaveStatistics records.
            float size = shrinking.GetSize() * 100f;
            finalSizeLabel.text = config.useMetricUnits
                ? RulerHelper.ToMetric(size, true)
                : RulerHelper.ToImperial(size, true);
        }

        if (gameWonOverlay)
        {
            gameWonOverlay.gameObject.SetActive(true);
            // Pointing pauseOverlay at the win overlay makes later pause toggles show it.
            pauseOverlay = gameWonOverlay;
        }

        yield return null;
    }

    //LOSE STATE
    IEnumerator GameOver()
    {
        gameIsOver = true;
        shrinking.shrinkRate = 0;
        SaveStatistics(false); //Save Statistics as lost

        // show dialog if there is one
        if (loseDialog && config.showDialog)
        {
            yield return FindObjectOfType<DialogController>().Play(loseDialog);
        }

        yield return new WaitForSeconds(1f);

        //Freeze game
        PauseGame(true);

        if (gameOverOverlay)
        {
            gameOverOverlay.SetActive(true);
            pauseOverlay = gameOverOverlay;
        }

        yield return null;
    }

    public void ShowStatistics()
    {
        // dataService exists only after SaveStatistics, so nothing is displayed before the game
        // ends.
        if (statisticsController && dataService != null)
        {
            statisticsController.Display(dataService);
        }
    }

    // switch back to title screen
    public void ReturnToMenue()
    {
        configController.SaveConfig();
        
        //switch back to title screen when button "Close" is pressed
        SceneManager.LoadScene(0);
    }

    private IEnumerator LoadScene(string sceneName)
    {
        // fade to black
        if (fade)
        {
            // Fades to black before switching, when a fade is assigned.
            yield return fade.FadeIn();
        }

        SceneManager.LoadScene(sceneName);
    }

    public void SaveStatistics(bool won)
    {
        dataService = new DataService();
        // A new DataService is created for each save and receives the difficulty, final size times
        // 100, elapsed playtime and the outcome.
        dataService.AddPlay(0, config.difficulty, shrinking.GetSize() * 100f, timer, won);  
    }

    //--------GAME OVER METHOD--------------

    //CONTINUE method on GameOver or GameWon
    public void ContinueGame()
    {
        Debug.Log("Continuing Game");

        //Close UI
        PauseGame(false);
        // Continuing keeps the game ended: shrinkRate stays 0 and gameIsOver stays true, so
        // neither end state can trigger again.
        shrinking.shrinkRate = 0; //stop shrinking

        //close gameover or win overlay
        gameOverOverlay.SetActive(false);
        gameWonOverlay.SetActive(false);

        if (hudGameObject)
        {
            hudGameObject.SetActive(true);
        }
    }

    //RESTART method on GameOver or GameWon
    public void RestartGame()
    {
        Debug.Log("Restarting Game");

        //Close UI
        PauseGame(false);

        //close gameover or win overlay
        gameOverOverlay.SetActive(false);
        gameWonOverlay.SetActive(false);

        // PauseGame(false) has already restored timeScale before Main loads.
        SceneManager.LoadScene("Main");
    }

    //RESTART Tutorial method on GameOver or GameWon
    public void RestartTutorial()
    {
        Debug.Log("Restarting Tutorial");

        //Close UI
        PauseGame(false);

        //close gameover or win overlay
        gameOverOverlay.SetActive(false);
        gameWonOverlay.SetActive(false);


        SceneManager.LoadScene("Tutorial");
    }

    /// <summary>
    /// Test method to confirm that the overlay button works
    /// </summary>
    public void PingTest()
    {
        Debug.Log("Pinged");
    }
}
