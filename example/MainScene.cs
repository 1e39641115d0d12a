/*
 * Builds the Main scene in one pass. The player, HUD and dialog objects come first, then the
 * substances and ingredient assets, the lab machines, the ScienceController with its spawn points
 * and recipe board, and the GameController with the professor's commentary. Several arrays built
 * here are assigned to more than one component: substances, processors and solutions each go to
 * the ScienceController and to a machine. Each step wires components to objects made earlier in
 * Build, and the two builders called at the end search the scene for objects made above, so they
 * have to stay last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Builds the Main scene as Unity would load it: the player and HUDs, the lab (processors with
/// keypads, reverter, solution processor), the ScienceController with its ingredient assets,
/// spawn points and recipe board, the GameController with its overlays, and the dialogs with
/// their commentary.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Build splits this on single spaces into twenty names, so a doubled space would add an empty
    /// entry. Each name's position, 0 to 19, becomes its colour index.
    /// </summary>
    private const string IngredientNames = "Acetone Benzene Borax Bromine Caffeine Camphor Ethanol Glycerol Iodine Lithium Menthol Methanol Nitrogen Ozone Phenol Quinine Sulfur Toluene Urea Xylene";

    public static void Build()
    {
        // This one GameConfig object goes to the player, the ScienceController and the
        // GameController.
        GameConfig config = Assets.config;
        ShrinkingHud ruler = MainParts.ShrinkingHud();
        // The ShrinkingHud is made first because the player takes it as an argument.
        FirstPersonController fpc = MainParts.Player(new Vector3(0f, 0.9f, 0f), config, ruler);
        HudController hud = MainParts.Hud();
        DialogController dialogs = MainParts.Dialogs();
        // Commentary sits on the dialogs' object, but its fields and listeners are filled in near
        // the end of Build, once the processors it listens to exist.
        var commentary = dialogs.gameObject.AddComponent<CommentaryController>();

        // Substances: prefabs told apart by their mesh child's name, and the ingredient assets.
        GameObject[] substances =
        {
            MainParts.Substance("Flask", "FlaskMesh", null),
            MainParts.Substance("Tube", "TubeMesh", null),
            MainParts.Substance("Beaker", "BeakerMesh", null)
        };
        string[] names = IngredientNames.Split(' ');
        var ingredients = new IngredientConfig[names.Length];
        // The array position doubles as the index for Ingredient's colour formula.
        for (int i = 0; i < names.Length; i++) ingredients[i] = Ingredient(names[i], i);
        // Indices 20 to 23 carry on after the twenty named ingredients, so no two ingredient
        // assets get the same index.
        IngredientConfig[] distributables = { Ingredient("Water", 20), Ingredient("Salt", 21), Ingredient("Sugar", 22) };
        IngredientConfig[] solutions = { Ingredient("Growth Serum", 23) };

        // Lab: three processors (two with code keypads sharing one panel), the reverter and the solution processor.
        KeypadUI keypadUI = MainParts.KeypadUI(Kit.Obj("KeypadCanvas", null, typeof(Canvas)).transform);
        Processor destillator = MainParts.Processor("Destillator", new Vector3(-2.5f, 0.5f, 3f), substances, 1, 1, 6f, 0, 0, null);
        Processor mixer = MainParts.Processor("Mixer", new Vector3(0f, 0.5f, 3f), substances, 2, 3, 10f, 3, 4, keypadUI);
        Processor heater = MainParts.Processor("Heater", new Vector3(2.5f, 0.5f, 3f), substances, 1, 2, 8f, 2, 2, keypadUI);
        Processor reverterProcessor = MainParts.Processor("Reverter", new Vector3(5f, 0.5f, 0f), substances, 1, 1, 8f, 0, 0, null);
        // processors holds only the three lab processors and goes to the reverter and the
        // ScienceController. machines adds the reverter's own processor and goes to the
        // GameController and the commentary listeners.
        Processor[] processors = { destillator, mixer, heater };
        Processor[] machines = { destillator, mixer, heater, reverterProcessor };
        var reverter = reverterProcessor.gameObject.AddComponent<Reverter>();
        // The reverter gets the three lab processors, not the processor it sits on.
        reverter.processorList = processors;
        SolutionProcessor solProc = SolutionProcessor(new Vector3(-5f, 0.5f, 0f), solutions);

        // Dispensers: a processor with no input and one fixed recipe gives its distributable each time it runs.
        for (int i = 0; i < distributables.Length; i++)
        {
            string name = distributables[i].ingredientName + "Dispenser";
            // x moves 2.5 per dispenser: Water at -2.5, Salt at 0 and Sugar at 2.5, all at z = 6.
            // Dispensers are in neither processors nor machines, so no start listener is added to
            // them.
            Processor dispenser = MainParts.Processor(name, new Vector3(-2.5f + 2.5f * i, 0.5f, 6f), substances, 0, 0, 1f, 0, 0, null);
            // Only the dispensers switch allowExtraction off here; the lab processors keep
            // whatever MainParts gave them.
            dispenser.allowExtraction = false;
            dispenser.AssignRecipe(new Recipe(new List<IngredientConfig>(), 1f, distributables[i]));
        }

        // Science: recipes, start ingredients and hints, spawned at the children named IngredientSpawns and HintSpawns.
        GameObject scienceGo = Kit.Obj("ScienceController", null, typeof(ScienceController));
        var science = scienceGo.GetComponent<ScienceController>();
        science.config = config;
        science.ingredients = ingredients;
        science.distributables = distributables;
        science.solutions = solutions;
        science.processors = processors;
        science.solProc = solProc;
        science.substancePrefabs = substances;
        science.hintPrefabs = new[] { MainParts.Hint("Note") };
        science.HUD = hud;
        Transform spawns = Kit.Obj("IngredientSpawns", scienceGo.transform).transform;
        // Six spawn points, x from -2.5 to 2.5 in steps of 1 at z = -2.
        for (int i = 0; i < 6; i++) Kit.Obj("IngredientSpawn" + i, spawns, new Vector3(-2.5f + i, 0.2f, -2f));
        Transform hintSpawns = Kit.Obj("HintSpawns", scienceGo.transform).transform;
        // Ten hint spawns, x from -4.5 to 4.5 at z = -4 and 1.2 up.
        for (int i = 0; i < 10; i++) Kit.Obj("HintSpawn" + i, hintSpawns, new Vector3(-4.5f + i, 1.2f, -4f));

        // The lab's recipe board: its three hint texts get recipes before any note spawns.
        Transform board = Kit.Obj("RecipeBoard", null, new Vector3(0f, 1.8f, -5.5f), typeof(Canvas)).transform;
        // At scale 0.003, each 300 by 60 text rect spans 0.9 by 0.18 world units.
        board.localScale = Vector3.one * 0.003f;
        // The list has to exist before the loop adds to it.
        science.hintTexts = new List<Text>();
        for (int i = 0; i < 3; i++)
        {
            Text text = Kit.Text("hint_text", board, string.Empty);
            text.rectTransform.sizeDelta = new Vector2(300f, 60f);
            // Stacks the texts 80 apart: y = 80, 0 and -80 for i = 0, 1 and 2.
            text.rectTransform.localPosition = new Vector3(0f, 80f - 80f * i, 0f);
            science.hintTexts.Add(text);
        }

        // Game flow and its dialogs.
        GameController gc = MainParts.GameController(config, fpc, hud, machines);
        DialogActor professor = Assets.professor;
        gc.startDialog = MainParts.Dialog("Start", professor, "Oh no, the shrinking potion spilled! Mix the <b>solutions</b> before you get too small.");
        gc.winDialog = MainParts.Dialog("Win", professor, "You made it! The growth stops here.");
        gc.loseDialog = MainParts.Dialog("Lose", professor, "Too small... the lab is a giant's world now.");

        commentary.solutionProcessor = solProc;
        commentary.reverterProcessor = reverterProcessor;
        commentary.keyDialogs = new[] { MainParts.Dialog("Key", professor, "That is the solution, bring it to the solution processor!") };
        commentary.firstProcessHint = MainParts.Dialog("FirstProcess", professor, "Look around for more ingredients and recipe notes.");
        commentary.reverterDialog = MainParts.Dialog("ReverterHint", professor, "Unknown stuff? The reverter can turn it back.");
        // Two size thresholds, listed larger first: 1.2, then 0.6.
        commentary.triggerOnSize = new List<CommentaryController.DialogAtSize>
        {
            new CommentaryController.DialogAtSize { size = 1.2f, dialog = MainParts.Dialog("Size120", professor, "You are getting smaller.") },
            new CommentaryController.DialogAtSize { size = 0.6f, dialog = MainParts.Dialog("Size60", professor, "Hurry, the table is out of reach soon!") }
        };
        foreach (Processor p in machines)
        {
            // The lambda drops the recipe argument. All four machines, the reverter's processor
            // among them, report their starts to the commentary.
            p.onProcessStart.AddListener(r => commentary.OnStartProcess());
        }
        // Both onUse arguments are ignored, and only the reverter's Interactable is hooked.
        reverterProcessor.GetComponent<Interactable>().onUse.AddListener((i, x) => commentary.OnUseReverter());

        // Built last: they find the level's objects built above.
        SandboxOverlay.Build();
        // MainProps looks up the scene's Interactor and adds post-processing and focus control to
        // its object, so the player must already exist.
        MainProps.Build();
    }

    private static IngredientConfig Ingredient(string name, int index)
    {
        // Each channel is the index times 37, 59 or 83, mod 100, over 100; the integer maths runs
        // before the float division. Index 1 gives (0.37, 0.59, 0.83). Water, index 20, gives 740
        // % 100 = 40, 1180 % 100 = 80 and 1660 % 100 = 60, so (0.40, 0.80, 0.60).
        return MainParts.Ingredient(name, new Color(index * 37 % 100 / 100f, index * 59 % 100 / 100f, index * 83 % 100 / 100f));
    }

    /// <summary>
    /// The method shares the component type's name, but in typeof and GetComponent the name means
    /// the type.
    /// </summary>
    private static SolutionProcessor SolutionProcessor(Vector3 position, IngredientConfig[] solutions)
    {
        GameObject go = Kit.Obj("SolutionProcessor", null, position, typeof(BoxCollider), typeof(AudioSource), typeof(Interactable), typeof(SolutionProcessor));
        go.GetComponent<Interactable>().description = "Solution Processor";
        var sp = go.GetComponent<SolutionProcessor>();
        sp.solutions = solutions;
        // One fluid renderer per solution: with the single Growth Serum that is one child,
        // SolutionFluid0. An empty solutions array would leave fluidMeshes empty.
        sp.fluidMeshes = new MeshRenderer[solutions.Length];
        for (int i = 0; i < solutions.Length; i++) sp.fluidMeshes[i] = Kit.Obj("SolutionFluid" + i, go.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        // SolutionDone is a separate child beside the fluid renderers.
        sp.solutionMesh = Kit.Obj("SolutionDone", go.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        return sp;
    }
}
