using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Builds the Tutorial scene as Unity would load it: the player and HUDs, the tutorial lab
/// (destillator, faucet, bioreactor with its keypad, microwave) with fixed recipes, the
/// TutorialController with its dialogs, pointers and props, and the GameController.
/// </summary>
public static class TutorialScene
{
    public static void Build()
    {
        GameConfig config = Assets.config;
        FirstPersonController fpc = MainParts.Player(new Vector3(0f, 0.9f, -2f), config, MainParts.ShrinkingHud());
        // The tutorial teaches the machines; the player keeps the start size.
        fpc.GetComponent<Shrinking>().shrinkRate = 0f;
        HudController hud = MainParts.Hud();
        DialogController dialogs = MainParts.Dialogs();
        DialogActor professor = Assets.tutorialProfessor;

        // The substances: one flask prefab; the sample on the table is an instance of it.
        IngredientConfig sample = MainParts.Ingredient("Water Sample", new Color(0.3f, 0.5f, 0.9f));
        IngredientConfig distilled = MainParts.Ingredient("Distilled Water", new Color(0.8f, 0.9f, 1f));
        IngredientConfig culture = MainParts.Ingredient("Draconium Culture", new Color(0.4f, 0.9f, 0.3f));
        IngredientConfig draconium = MainParts.Ingredient("Draconium", new Color(0.9f, 0.2f, 0.6f));
        GameObject flask = MainParts.Substance("Flask", "FlaskMesh", sample);
        GameObject[] substances = { flask };
        GameObject first = Object.Instantiate(flask, new Vector3(-1.5f, 0.5f, -0.5f), Quaternion.identity);
        first.name = "Water Sample";

        // The lab: each machine takes one fixed recipe. The faucet runs at once with no input or
        // output: a timed run would finish during the destillator's and end that step early.
        Transform canvas = Kit.Obj("TutorialCanvas", null, typeof(Canvas)).transform;
        // Here the panel's OK closes it and lets the tutorial check the code.
        TutorialController tutorial = null;
        KeypadUI keypadUI = null;
        keypadUI = MainParts.KeypadUI(canvas, () => { keypadUI.Hide(); tutorial.KeypadConfirm(); });
        Processor destillator = Station("Destillator", new Vector3(-1.5f, 0.5f, 1f), substances, 1, 0, new Recipe(Inputs(sample), 3f, distilled), null);
        Processor faucet = Station("Faucet", new Vector3(-3f, 0.5f, 1f), substances, 0, 0, new Recipe(Inputs(), 0f, new List<IngredientConfig>()), null);
        Processor bioreactor = Station("Bioreactor", new Vector3(0f, 0.5f, 1f), substances, 1, 4, new Recipe(Inputs(distilled), 3f, "7283", culture), keypadUI);
        Processor microwave = Station("Microwave", new Vector3(1.5f, 0.5f, 1f), substances, 1, 0, new Recipe(Inputs(culture), 2f, draconium), null);
        Processor[] processors = { destillator, faucet, bioreactor, microwave };

        GameController gc = MainParts.GameController(config, fpc, hud, processors);

        tutorial = Kit.Obj("TutorialController", null, typeof(TutorialController)).GetComponent<TutorialController>();
        tutorial.dialogController = dialogs;
        tutorial.fade = gc.fade;
        tutorial.destillator = destillator.GetComponent<Interactable>();
        tutorial.faucet = faucet.GetComponent<Interactable>();
        tutorial.bioreactor = bioreactor.GetComponent<Interactable>();
        tutorial.microwave = microwave.GetComponent<Interactable>();
        tutorial.keypad = Object.FindObjectOfType<ProcessorKeyPad>().GetComponent<Interactable>();
        tutorial.pointerIngredient = Pointer("PointerIngredient", first.transform);
        tutorial.pointerDestillator = Pointer("PointerDestillator", destillator.transform);
        tutorial.pointerFaucet = Pointer("PointerFaucet", faucet.transform);
        tutorial.pointerBioreaktor = Pointer("PointerBioreactor", bioreactor.transform);
        tutorial.pointerMicrowave = Pointer("PointerMicrowave", microwave.transform);
        tutorial.draconium = new[] { Kit.Obj("DraconiumCrystal1", null, new Vector3(3.5f, 1f, 1.5f)), Kit.Obj("DraconiumCrystal2", null, new Vector3(3.8f, 1f, 1.2f)) };
        tutorial.whiteBoardText = Kit.Text("WhiteboardText", Kit.Obj("Whiteboard", null, new Vector3(0f, 2f, 2.5f), typeof(Canvas)).transform, "Destillator > Bioreactor [7283] > Microwave");
        GameObject clipboard = Object.Instantiate(MainParts.Hint("Clipboard"), new Vector3(1.5f, 0.9f, -0.5f), Quaternion.identity);
        clipboard.name = "HintClipboard";
        clipboard.GetComponentInChildren<Text>().text = "Bioreactor code: 7283";
        tutorial.hintClipboard = clipboard;

        string[] lines =
        {
            "Welcome to the lab! Pick up the <b>water sample</b> on the table (hold the right mouse button).",
            "Good. Put it into the <b>destillator</b>.",
            "The destillator needs cooling water: turn on the <b>faucet</b>.",
            "Now start the destillator.",
            "It is running. Wait until it is done.",
            "Done! Take the distilled water to the <b>bioreactor</b>.",
            "The bioreactor needs a code: enter <b>7283</b> on its keypad.",
            "The culture is growing. Wait for it.",
            "Heat the culture in the <b>microwave</b>.",
            "Almost there, wait for the microwave.",
            "Draconium! You are ready for the real lab.",
            "The clipboard lists the recipes and codes."
        };
        tutorial.dialogs = new Dialog[lines.Length];
        for (int i = 0; i < lines.Length; i++) tutorial.dialogs[i] = MainParts.Dialog("Tutorial" + i, professor, lines[i]);
        tutorial.wrongCodeDialog = MainParts.Dialog("WrongCode", professor, "That code is wrong. Try again: 7283.");

        // What the inspector wires to the controller.
        first.GetComponent<Interactable>().onPickUp.AddListener((i, x) => tutorial.PickUpFirstIngridient());
        clipboard.GetComponent<Interactable>().onPickUp.AddListener((i, x) => tutorial.PickUpClipboard());
        tutorial.destillator.onUse.AddListener((i, x) => tutorial.OnUseDestillator());
        tutorial.bioreactor.onUse.AddListener((i, x) => tutorial.OnUseBioreaktor());
        foreach (Processor p in processors)
        {
            p.onProcessStart.AddListener(r => tutorial.OnProcesStart());
            p.onProcessFinish.AddListener(tutorial.OnProcessFinish);
        }
        Kit.Button("SkipTutorial", canvas, "Skip Tutorial", tutorial.StartMainGame);
    }

    private static Processor Station(string name, Vector3 position, GameObject[] substances, int minFill, int codeLength, Recipe recipe, KeypadUI keypadUI)
    {
        Processor p = MainParts.Processor(name, position, substances, minFill, 1, 5f, codeLength, codeLength, keypadUI);
        p.recipes = new List<Recipe> { recipe };
        p.allowNonRecipeIngredients = false;
        // Products land at the front right, on the way to the next machine.
        p.spawnPoint.position = position + new Vector3(0.75f, 0f, -0.9f);
        return p;
    }

    private static List<IngredientConfig> Inputs(params IngredientConfig[] configs)
    {
        return new List<IngredientConfig>(configs);
    }

    /// <summary>A marker floating above its target.</summary>
    private static GameObject Pointer(string name, Transform target)
    {
        return Kit.Obj(name, null, target.position + Vector3.up, typeof(MeshRenderer));
    }
}
