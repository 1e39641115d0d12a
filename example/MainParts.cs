using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Parts that the Main and Tutorial scenes share: the player, the HUDs, dialogs, overlays, the
/// keypad panel, processors, ingredient assets and substance prefabs, and the GameController with
/// its overlays; and the statistics panel, which the title has too.
/// </summary>
public static class MainParts
{
    /// <summary>
    /// The player: body with CharacterController, Rigidbody, FirstPersonController and Shrinking, a
    /// camera tagged MainCamera with the Interactor and its interaction target.
    /// </summary>
    public static FirstPersonController Player(Vector3 position, GameConfig config, ShrinkingHud shrinkingHud)
    {
        GameObject body = Kit.Obj("Player", null, position, typeof(CharacterController), typeof(Rigidbody), typeof(FirstPersonController), typeof(Shrinking));
        body.GetComponent<Rigidbody>().isKinematic = true;
        var cc = body.GetComponent<CharacterController>();
        cc.height = 1.8f;
        cc.radius = 0.3f;
        var shrinking = body.GetComponent<Shrinking>();
        shrinking.config = config;
        shrinking.shrinkingHud = shrinkingHud;

        GameObject cam = Kit.Obj("PlayerCamera", body.transform, typeof(Camera), typeof(AudioListener), typeof(Interactor));
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0f, 0.7f, 0f);
        var interactor = cam.GetComponent<Interactor>();
        interactor.interactionTarget = Kit.Obj("InteractionTarget", cam.transform).transform;
        interactor.interactionTarget.localPosition = new Vector3(0f, 0f, 0.6f);
        interactor.interactionLayers = 1; // Default; carried objects move to layer 10
        interactor.shrinking = shrinking;
        return body.GetComponent<FirstPersonController>();
    }

    /// <summary>The ruler canvas: root with CanvasGroup, marker prefab, size display and end-size warning marker.</summary>
    public static ShrinkingHud ShrinkingHud()
    {
        GameObject canvas = Kit.Obj("ShrinkingHud", null, typeof(Canvas), typeof(CanvasScaler), typeof(ShrinkingHud));
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
        var hud = canvas.GetComponent<ShrinkingHud>();
        hud.root = (RectTransform)Kit.Obj("RulerRoot", canvas.transform, typeof(RectTransform), typeof(CanvasGroup)).transform;

        GameObject marker = Kit.Obj("Marker", null, typeof(RectTransform), typeof(ShrinkingHudMarker));
        Serialize(marker.GetComponent<ShrinkingHudMarker>(), "marking", Kit.Text("MarkerLabel", marker.transform, string.Empty));
        hud.markerPrefab = (RectTransform)Kit.Prefab(marker).transform;

        hud.display = (RectTransform)Kit.Panel("SizeDisplay", hud.root).transform;
        hud.displayText = Kit.Text("SizeText", hud.display, string.Empty);
        hud.warningMarker = (RectTransform)Kit.Obj("EndSizeMarker", hud.root, typeof(RawImage)).transform;
        return hud;
    }

    /// <summary>
    /// The HUD canvas: focus widget with label and action texts, reticle (in Crosshair) and mouse
    /// icons, carry text, and the ingredient and recipe counters (Fade + CanvasGroup). The
    /// GameController builder adds the pause-menu counters and sets Crosshair as the reticle.
    /// </summary>
    public static HudController Hud()
    {
        GameObject canvas = Kit.Obj("HUD", null, typeof(Canvas), typeof(HudController));
        Transform t = canvas.transform;
        var hud = canvas.GetComponent<HudController>();
        // The Reticle setting switches Crosshair; the HUD switches the icon in it by focus.
        hud.reticleIcon = Kit.Image("Reticle", Kit.Obj("Crosshair", t).transform);
        hud.focusWidget = (RectTransform)Kit.Panel("FocusWidget", t).transform;
        hud.focusText = Kit.Text("FocusText", hud.focusWidget, string.Empty);
        hud.mouseIcon = Kit.Image("MouseIcon", hud.focusWidget);
        hud.lmbIcon = Kit.Image("LmbIcon", hud.mouseIcon.transform);
        hud.rmbIcon = Kit.Image("RmbIcon", hud.mouseIcon.transform);
        hud.interactionTextLeft = Kit.Text("ActionLeft", hud.focusWidget, string.Empty);
        hud.interactionTextRight = Kit.Text("ActionRight", hud.focusWidget, string.Empty);
        hud.carryText = Kit.Text("CarryText", t, string.Empty);
        hud.ingredientsCounter = Counter("IngredientsCounter", t, "Ingredients");
        hud.recipesCounter = Counter("RecipesCounter", t, "Recipes");
        return hud;
    }

    private static HudCounter Counter(string name, Transform parent, string label)
    {
        GameObject go = Kit.Obj(name, parent, typeof(CanvasGroup), typeof(Fade), typeof(HudCounter));
        var counter = go.GetComponent<HudCounter>();
        counter.label = Kit.Tmp(name + "Label", go.transform, label);
        counter.number = Kit.Tmp(name + "Number", go.transform, string.Empty);
        counter.strikeThrough = Kit.Image(name + "Strike", go.transform).gameObject;
        return counter;
    }

    /// <summary>The dialog canvas: DialogController (with AudioSource), avatar, dialog box with its text and skip button.</summary>
    public static DialogController Dialogs()
    {
        GameObject canvas = Kit.Obj("Dialogs", null, typeof(Canvas), typeof(AudioSource), typeof(DialogController));
        var dialogs = canvas.GetComponent<DialogController>();
        dialogs.dialogBox = Kit.Image("DialogBox", canvas.transform).gameObject;
        dialogs.textElement = Kit.Text("DialogText", dialogs.dialogBox.transform, string.Empty);
        dialogs.textElement.rectTransform.sizeDelta = new Vector2(400f, 120f);
        dialogs.avatarAnimator = Kit.Obj("Avatar", dialogs.dialogBox.transform, typeof(Image), typeof(Animator)).GetComponent<Animator>();
        Kit.Button("DialogSkip", dialogs.dialogBox.transform, "Skip", dialogs.Skip);
        return dialogs;
    }

    /// <summary>A full-screen black overlay that fades (Fade + CanvasGroup).</summary>
    public static Fade Fade(Transform parent, string name)
    {
        return Kit.Obj(name, parent, typeof(Image), typeof(CanvasGroup), typeof(Fade)).GetComponent<Fade>();
    }

    /// <summary>
    /// The keypad panel the code processors share; hidden until a keypad is used. OK runs confirm,
    /// or else the panel's Confirm.
    /// </summary>
    public static KeypadUI KeypadUI(Transform parent, UnityAction confirm = null)
    {
        GameObject panel = Kit.Obj("KeypadUI", parent, typeof(Image), typeof(KeypadUI));
        var keypad = panel.GetComponent<KeypadUI>();
        keypad.displayText = Kit.Text("KeypadDisplay", panel.transform, string.Empty);
        for (int i = 0; i < 10; i++)
        {
            string digit = i.ToString();
            Kit.Button("Key" + digit, panel.transform, digit, () => keypad.Add(digit));
        }
        Kit.Button("KeyBack", panel.transform, "<", () => keypad.Remove(1));
        Kit.Button("KeyClear", panel.transform, "C", keypad.Clear);
        Kit.Button("KeyConfirm", panel.transform, "OK", confirm ?? keypad.Confirm);
        panel.SetActive(false);
        return keypad;
    }

    /// <summary>
    /// A processor station: Interactable, ProcessorDisplay with three fluid meshes and an
    /// activation light, AudioSource, Animator, spawn point in front (towards -z) and a CanvasTimer
    /// (NAMEIngredients, NAMETimerBar, NAMETimerFill). With a keypadUI, a keypad object NAMEKeypad
    /// beside it takes the code.
    /// </summary>
    public static Processor Processor(string name, Vector3 position, GameObject[] substancePrefabs, int minFill, int maxFill, float standardTime, int minCode, int maxCode, KeypadUI keypadUI)
    {
        GameObject go = Kit.Obj(name, null, position, typeof(BoxCollider), typeof(AudioSource), typeof(Animator), typeof(Processor));
        Transform t = go.transform;
        go.GetComponent<Interactable>().description = name;
        var processor = go.GetComponent<Processor>();
        processor.substancePrefab = substancePrefabs;
        processor.minFill = minFill;
        processor.maxFill = maxFill;
        processor.standardTime = standardTime;
        processor.minCodeLength = minCode;
        processor.maxCodeLength = maxCode;
        processor.soundOnFill = Kit.Clip("Fill");
        processor.soundOnActivation = Kit.Clip("Activate");
        processor.soundOnFinish = Kit.Clip("Finish");
        processor.spawnPoint = Kit.Obj(name + "Spawn", t, position + new Vector3(0f, 0f, -0.8f)).transform;

        var display = go.GetComponent<ProcessorDisplay>();
        display.fluidMeshes = new MeshRenderer[3];
        for (int i = 0; i < 3; i++)
        {
            display.fluidMeshes[i] = Kit.Obj(name + "Fluid" + i, t, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        }
        display.activationObjects = new[] { Kit.Obj(name + "Light", t, typeof(Light)) };

        GameObject timer = Kit.Obj(name + "Timer", t, typeof(Canvas), typeof(CanvasTimer));
        timer.transform.localPosition = new Vector3(0f, 0.8f, 0f);
        var canvasTimer = timer.GetComponent<CanvasTimer>();
        canvasTimer.ingredientsDisplay = Kit.Tmp(name + "Ingredients", timer.transform, string.Empty);
        canvasTimer.timerRoot = Kit.Panel(name + "TimerBar", timer.transform);
        canvasTimer.timerFill = Kit.Image(name + "TimerFill", canvasTimer.timerRoot.transform);

        if (keypadUI != null)
        {
            GameObject pad = Kit.Obj(name + "Keypad", null, position + new Vector3(0.8f, 0.5f, -0.5f), typeof(BoxCollider), typeof(AudioSource), typeof(Interactable), typeof(ProcessorKeyPad));
            pad.transform.localScale = Vector3.one * 0.3f;
            pad.GetComponent<Interactable>().description = name + " Keypad";
            var keypad = pad.GetComponent<ProcessorKeyPad>();
            keypad.processor = processor;
            keypad.keypadUI = keypadUI;
            keypad.buttonSounds = new[] { Kit.Clip("Beep") };
        }
        return processor;
    }

    /// <summary>An ingredient asset of that name and fluid colour.</summary>
    public static IngredientConfig Ingredient(string name, Color color)
    {
        IngredientConfig ic = Kit.Asset<IngredientConfig>(name);
        ic.ingredientName = name;
        ic.color = color;
        return ic;
    }

    /// <summary>
    /// A substance prefab: Ingredient, Interactable that can be picked up, Rigidbody, collider, and
    /// a child (named meshName, which processors match prefabs by) with MeshFilter and the fluid MeshRenderer.
    /// </summary>
    public static GameObject Substance(string name, string meshName, IngredientConfig config)
    {
        GameObject go = Kit.Obj(name, null, typeof(Rigidbody), typeof(SphereCollider), typeof(Interactable), typeof(Ingredient));
        go.GetComponent<SphereCollider>().radius = 0.15f;
        go.GetComponent<Interactable>().canBePickedUp = true;
        var ingredient = go.GetComponent<Ingredient>();
        ingredient.fluidRenderer = Kit.Obj(meshName, go.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        Serialize(ingredient, "config", config);
        return Kit.Prefab(go);
    }

    /// <summary>A hint note prefab: an Interactable that can be picked up, with a deep child "hint_text".</summary>
    public static GameObject Hint(string name)
    {
        GameObject go = Kit.Obj(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(Interactable));
        go.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.02f, 0.2f);
        var interactable = go.GetComponent<Interactable>();
        interactable.canBePickedUp = true;
        interactable.description = "Note";
        GameObject canvas = Kit.Obj("NoteCanvas", go.transform, typeof(Canvas));
        canvas.transform.localScale = Vector3.one * 0.003f;
        Kit.Text("hint_text", canvas.transform, string.Empty).rectTransform.sizeDelta = new Vector2(200f, 60f);
        return Kit.Prefab(go);
    }

    /// <summary>
    /// The GameController (with AudioSource) and its menus canvas: fade, pause overlay (Continue,
    /// Menu, mouse sensitivity, units, pause counters), game-over and game-won overlays (Continue,
    /// Restart, Tutorial, Statistics, Menu; the won one with the final size), ConfigController and
    /// statistics panel. Dialogs and sandboxOverlay are left to the caller.
    /// </summary>
    public static GameController GameController(GameConfig config, FirstPersonController fpc, HudController hud, Processor[] processors)
    {
        GameObject go = Kit.Obj("GameController", null, typeof(AudioSource), typeof(GameController));
        var gc = go.GetComponent<GameController>();
        gc.config = config;
        gc.fpc = fpc;
        gc.processors = processors;
        gc.hudGameObject = hud.gameObject;

        Transform menus = Kit.Obj("Menus", null, typeof(Canvas), typeof(CanvasScaler)).transform;
        var cc = Kit.Obj("Config", menus, typeof(ConfigController)).GetComponent<ConfigController>();
        cc.config = config;
        cc.audioMixer = Assets.mixer;
        cc.firstPersonController = fpc;
        cc.reticle = hud.reticleIcon.transform.parent.gameObject;
        gc.configController = cc;

        GameObject pause = Kit.Panel("PauseOverlay", menus);
        Kit.Button("PauseContinue", pause.transform, "Continue", gc.TogglePauseOverlay);
        Kit.Button("PauseMenu", pause.transform, "Menu", gc.ReturnToMenue);
        cc.mouseSensitivitySlider = Kit.Slider("PauseMouseSensitivity", pause.transform, 0.1f, 10f, 2f, false, null);
        // ConfigController's Start sets the toggle from the config; its listener is wired here.
        cc.measurementImperialToggle = Kit.Toggle("PauseImperial", pause.transform, "Imperial", false, cc.UseImperialUnits);
        hud.ingredientsPauseCounter = Kit.Tmp("IngredientsPauseCount", pause.transform, string.Empty);
        hud.recipesPauseCounter = Kit.Tmp("RecipesPauseCount", pause.transform, string.Empty);
        gc.pauseOverlay = pause;

        gc.gameOverOverlay = EndOverlay("GameOver", menus, gc);
        gc.gameWonOverlay = EndOverlay("GameWon", menus, gc);
        gc.finalSizeLabel = Kit.Tmp("FinalSize", gc.gameWonOverlay.transform, string.Empty);
        gc.gameWonOverlay.SetActive(false);
        gc.statisticsController = Statistics("End", menus, config, false);
        gc.fade = Fade(menus, "Fade");
        return gc;
    }

    private static GameObject EndOverlay(string name, Transform parent, GameController gc)
    {
        Transform t = Kit.Panel(name + "Overlay", parent).transform;
        Kit.Button(name + "Continue", t, "Continue", gc.ContinueGame);
        Kit.Button(name + "Restart", t, "Restart", gc.RestartGame);
        Kit.Button(name + "Tutorial", t, "Tutorial", gc.RestartTutorial);
        Kit.Button(name + "Statistics", t, "Statistics", gc.ShowStatistics);
        Kit.Button(name + "Menu", t, "Menu", gc.ReturnToMenue);
        return t.gameObject;
    }

    /// <summary>
    /// A statistics panel, hidden until shown: difficulty and data selectors, Close (and Clear if
    /// asked), the list with its row prefab and the graph with its bar prefab. The names of the
    /// panel and its controls start with prefix + "Statistics".
    /// </summary>
    public static StatisticsController Statistics(string prefix, Transform parent, GameConfig config, bool clearButton)
    {
        string name = prefix + "Statistics";
        GameObject panel = Kit.Panel(name + "Panel", parent);
        Transform p = panel.transform;
        var sc = panel.AddComponent<StatisticsController>();
        sc.config = config;
        sc.difficulties = config.difficulties;
        sc.difficultyDropdown = Kit.Dropdown(name + "Difficulty", p, null);
        Kit.Dropdown(name + "Type", p, sc.OnDataSelectionChanged, "Tallest", "Smallest", "Fastest", "History");
        if (clearButton) Kit.Button(name + "Clear", p, "Clear", sc.ClearStatistics);
        Kit.Button(name + "Close", p, "Close", () => panel.SetActive(false));
        sc.noDataLabel = Kit.Text(name + "NoData", p, "No data").gameObject;

        // Sized as laid out: the list scrolls by the row's height, the bars scale to the graph's.
        sc.scrollView = Kit.Obj(name + "List", p, typeof(ScrollRect)).GetComponent<ScrollRect>();
        sc.scrollView.viewport = Sized(Kit.Panel("Viewport", sc.scrollView.transform), 400f, 300f);
        sc.scrollView.content = Sized(Kit.Panel("Content", sc.scrollView.viewport), 400f, 0f);
        GameObject row = Kit.Panel("Entry", null);
        Sized(row, 400f, 30f);
        sc.entryPrefab = row.AddComponent<StatisticsListEntry>();
        sc.entryPrefab.positionLabel = Kit.Tmp("Position", row.transform, string.Empty);
        sc.entryPrefab.difficultyLabel = Kit.Tmp("Difficulty", row.transform, string.Empty);
        sc.entryPrefab.dataLabel = Kit.Tmp("Data", row.transform, string.Empty);
        sc.entryPrefab.normalColor = Color.white;
        sc.entryPrefab.disabledColor = Color.gray;
        sc.entryPrefab.highlightColor = Color.yellow;
        Kit.Prefab(row);

        sc.graph = Kit.Panel(name + "Graph", p).AddComponent<StatisticsGraph>();
        sc.graph.graphContainer = Sized(Kit.Panel("Bars", sc.graph.transform), 400f, 200f);
        sc.graph.maxLabel = Kit.Tmp("MaxLabel", sc.graph.transform, string.Empty);
        GameObject bar = Kit.Panel("Bar", null);
        var b = sc.graph.barPrefab = bar.AddComponent<StatisticsGraphBar>();
        b.barImage = Kit.Image("BarImage", bar.transform);
        b.label = Kit.Tmp("BarLabel", bar.transform, string.Empty);
        b.normalColor = Color.white;
        b.disabledColor = Color.gray;
        b.highlightColor = Color.yellow;
        Kit.Prefab(bar);
        panel.SetActive(false);
        return sc;
    }

    private static RectTransform Sized(GameObject go, float width, float height)
    {
        var rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    /// <summary>A dialog asset of one line.</summary>
    public static Dialog Dialog(string name, DialogActor actor, string text)
    {
        Dialog d = Kit.Asset<Dialog>(name);
        d.lines = new[] { new DialogLine { actor = actor, text = text } };
        return d;
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
    public static void Serialize(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
