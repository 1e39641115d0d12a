/*
 * Assembles the title menu on one canvas that holds three controllers: post-processing settings,
 * ConfigController and MainMenue. Their fields are then filled with panels, buttons, toggles,
 * sliders and dropdowns made through Kit. Many controls are made without listeners and only stored
 * in a controller's field. The menu buttons, the difficulty and curve toggles, the custom sliders,
 * the display dropdowns, the imperial toggle and the panel open and close buttons are wired here.
 * Toggles that must exclude each other get a shared ToggleGroup after they are created.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the Title scene as Unity would load it: a canvas holding the menu's controllers, the main
/// panel, the difficulty panel (with the curve panel), the settings panel (with the controls panel)
/// and the statistics panel.
/// </summary>
public static class TitleScene
{
    public static void Build()
    {
        GameConfig config = Assets.config;
        // The canvas comes first so the three controllers can be added to it.
        GameObject canvas = Kit.Obj("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
        // Component order is Awake order: MainMenue's Awake uses the other two.
        var post = canvas.AddComponent<PostProcessingSettingsController>();
        var cc = canvas.AddComponent<ConfigController>();
        var menu = canvas.AddComponent<MainMenue>();
        menu.config = config;
        // The custom difficulty is taken from the same config object the menu gets.
        menu.customDifficulty = config.customDifficulty;
        menu.curveSprites = Assets.curveSprites;

        // Main panel
        Transform main = Kit.Panel("MainPanel", canvas.transform).transform;
        menu.mainMenue = main.gameObject;
        // The four main buttons call MainMenue methods directly; Play goes to LoadScenes.
        Kit.Button("Play", main, "Play", menu.LoadScenes);
        Kit.Button("Settings", main, "Settings", menu.SwitchToSettingsMenue);
        Kit.Button("Statistics", main, "Statistics", menu.ShowStatistics);
        Kit.Button("Quit", main, "Quit", menu.Quit);
        // The lambda wraps the call so that the fixed handle string is supplied as its argument.
        Kit.Button("Twitter", main, "@ShrinkingLab", () => menu.LinkToTwitter("ShrinkingLab"));
        // The tutorial toggle starts on and gets no listener; only the menu's field points at it.
        menu.tutorialSwitch = Kit.Toggle("Tutorial", main, "Tutorial", true, null);
        menu.difficultyText = Kit.Tmp("DifficultyText", main, string.Empty);

        // Difficulty panel, shown beside both menus: MainMenue relabels its sliders in Awake, after
        // hiding the settings, and whenever the units change. The toggles start off so that Awake
        // switches the saved one on and the sliders follow it.
        Transform difficulty = Kit.Panel("DifficultyPanel", canvas.transform).transform;
        ToggleGroup difficulties = Kit.Obj("Difficulties", difficulty, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        // One toggle per configured difficulty, in config order, so array index i matches
        // difficulty i.
        menu.difficultyToggles = new Toggle[config.difficulties.Length];
        for (int i = 0; i < config.difficulties.Length; i++)
        {
            // A for loop has one i shared by every iteration. Capturing i directly would make
            // every toggle pass config.difficulties.Length once the loop ends, so each lambda gets
            // its own copy.
            int index = i;
            // In a group, switching one toggle on switches the previous one off and fires false.
            // The on check lets only the newly chosen toggle change the difficulty.
            menu.difficultyToggles[i] = Kit.Toggle("Difficulty" + i, difficulties.transform, config.difficulties[i].description, false,
                on => { if (on) menu.ChangeCurrentDifficulty(index); });
            menu.difficultyToggles[i].group = difficulties;
        }

        // Custom difficulty sliders, at their minimum so that every difficulty moves them.
        menu.gameLengthSlider = Kit.Slider("GameLength", difficulty, 1f, 10f, 1f, true, menu.gameLengthChanged);
        menu.startIngredientSlider = Kit.Slider("StartIngredients", difficulty, 1f, 10f, 1f, true, menu.startIngChanged);
        menu.processorSpeedSlider = Kit.Slider("ProcessorSpeed", difficulty, 1f, 30f, 1f, true, menu.procSpeedChanged);
        menu.shrinkingSpeedSlider = Kit.Slider("ShrinkingSpeed", difficulty, 1f, 30f, 1f, true, menu.shrinkFactorChanged);
        menu.startHeightSlider = Kit.Slider("StartHeight", difficulty, 10f, 25f, 10f, true, menu.startHeightChanged);
        // The other five sliders move in whole steps (1..10, 1..10, 1..30, 1..30 and 10..25); this
        // one alone allows fractions, over 0..10.
        menu.endHeightSlider = Kit.Slider("EndHeight", difficulty, 0f, 10f, 0f, false, menu.endHeightChanged);

        // Shrinking curve: the button opens the curve panel, picking a curve closes it.
        menu.curveLabel = Kit.Text("CurveLabel", difficulty, "Shrinking Curve").gameObject;
        // The curve panel is a child of the difficulty panel, so it can only show while that panel
        // is active.
        GameObject curvePanel = Kit.Panel("CurvePanel", difficulty);
        // The button has an empty label; the CurveImage child made on it next is its only content.
        menu.curveButton = Kit.Button("Curve", difficulty, string.Empty, () => curvePanel.SetActive(true));
        menu.curveImage = Kit.Image("CurveImage", menu.curveButton.transform);
        // The group sits on the panel itself, so the curve toggles inside it exclude each other.
        ToggleGroup curves = curvePanel.AddComponent<ToggleGroup>();
        menu.curveToggles = new Toggle[Assets.curveSprites.Length];
        for (int i = 0; i < Assets.curveSprites.Length; i++)
        {
            // The listener ignores its value. Any change hides the panel, including the off event
            // a grouped toggle sends when another is picked. Labels come from the sprite names, in
            // the order of menu.curveSprites.
            menu.curveToggles[i] = Kit.Toggle("Curve" + i, curvePanel.transform, Assets.curveSprites[i].name, false, on => curvePanel.SetActive(false));
            menu.curveToggles[i].group = curves;
        }
        // Hidden only once its toggles are built; it stays hidden until the Curve button is
        // pressed.
        curvePanel.SetActive(false);

        // Settings panel
        Transform settings = Kit.Panel("SettingsPanel", canvas.transform).transform;
        menu.settingsMenue = settings.gameObject;
        Kit.Button("Back", settings, "Back", menu.SwitchToMainMenue);

        // Display
        menu.resolutionDropdown = Kit.Dropdown("Resolution", settings, menu.SetResolution);
        // Neither this dropdown nor the resolution one gets options here; both only carry a
        // handler into MainMenue.
        menu.rateDropdown = Kit.Dropdown("RefreshRate", settings, menu.SetRefreshRate);
        // Quality is the only display dropdown filled here, with QualitySettings.names in order.
        menu.qualityDropdown = Kit.Dropdown("Quality", settings, menu.SetQuality, QualitySettings.names);
        // Fullscreen gets no listener here; only the menu's field is set.
        menu.fullScreenToggle = Kit.Toggle("Fullscreen", settings, "Fullscreen", false, null);

        // Post-processing: the controller fills the preset dropdown and wires the controls itself.
        post.config = config;
        post.profile = Assets.postProcessingProfile;
        post.qualityDropdown = Kit.Dropdown("PostProcessing", settings, null);
        // These option lists fix each dropdown's index order: for example, index 2 of antialiasing
        // is FXAA.
        post.antialiasingDropdown = Kit.Dropdown("Antialiasing", settings, null, "Off", "SMAA", "FXAA", "SMAA High");
        post.ambientOcclusionDropdown = Kit.Dropdown("AmbientOcclusion", settings, null, "Off", "Low", "Medium", "High");
        post.reflectionsDropdown = Kit.Dropdown("Reflections", settings, null, "Off", "Low", "High");
        post.bloomToggle = Kit.Toggle("Bloom", settings, "Bloom", false, null);
        post.motionBlurToggle = Kit.Toggle("MotionBlur", settings, "Motion Blur", false, null);
        post.depthOfFieldToggle = Kit.Toggle("DepthOfField", settings, "Depth of Field", false, null);

        // Audio, mouse and game options: ConfigController's Start sets them and adds its listeners;
        // only the imperial toggle is wired here.
        cc.config = config;
        cc.audioMixer = Assets.mixer;
        // Both volume sliders run from -80 to 0 and start at 0, the top of their range. Mouse
        // sensitivity runs from 0.1 to 10 and starts at 2.
        cc.bgmVolumeSlider = Kit.Slider("MusicVolume", settings, -80f, 0f, 0f, false, null);
        cc.sfxVolumeSlider = Kit.Slider("SfxVolume", settings, -80f, 0f, 0f, false, null);
        cc.mouseSensitivitySlider = Kit.Slider("MouseSensitivity", settings, 0.1f, 10f, 2f, false, null);
        cc.mouseInvertYToggle = Kit.Toggle("InvertY", settings, "Invert Y", false, null);
        cc.showDialogsToggle = Kit.Toggle("ShowDialogs", settings, "Show Dialogs", true, null);
        cc.headBoppingToggle = Kit.Toggle("HeadBob", settings, "Head Bobbing", true, null);
        cc.showReticleToggle = Kit.Toggle("Reticle", settings, "Reticle", false, null);
        cc.postFxToggle = Kit.Toggle("PostFX", settings, "Post FX", true, null);
        cc.sandboxModeToggle = Kit.Toggle("Sandbox", settings, "Sandbox Mode", false, null);
        // Metric starts on and imperial off, so the group holds exactly one active toggle from the
        // start.
        ToggleGroup units = Kit.Obj("Units", settings, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        cc.measurementMetricToggle = Kit.Toggle("Metric", units.transform, "Metric", true, null);
        // Only imperial has a listener, and it takes the toggle's bool. Metric changes reach it
        // when the group switches imperial.
        cc.measurementImperialToggle = Kit.Toggle("Imperial", units.transform, "Imperial", false, cc.UseImperialUnits);
        cc.measurementMetricToggle.group = units;
        cc.measurementImperialToggle.group = units;

        // Controls panel: MainMenue's Awake labels the buttons and hides it.
        GameObject controls = Kit.Panel("ControlsPanel", settings);
        // The controls panel is a child of settings, so it can only appear while settings are
        // active.
        Transform k = controls.transform;
        var csc = controls.AddComponent<ControlSettingsController>();
        menu.controlSettingsController = csc;
        Kit.Button("Controls", settings, "Controls", () => controls.SetActive(true));
        // Apply runs before SaveConfig, and the panel hides last.
        Kit.Button("CloseControls", k, "Done", () => { csc.Apply(); cc.SaveConfig(); controls.SetActive(false); });
        // Sixteen binding buttons follow, all with empty text and no click listener here; only the
        // ControlSettingsController's fields refer to them.
        csc.moveForwardButton = Kit.Button("Forward", k, string.Empty, null);
        csc.moveBackwardButton = Kit.Button("Backward", k, string.Empty, null);
        csc.moveLeftButton = Kit.Button("Left", k, string.Empty, null);
        csc.moveRightButton = Kit.Button("Right", k, string.Empty, null);
        csc.moveJumpButton = Kit.Button("Jump", k, string.Empty, null);
        csc.moveRunButton = Kit.Button("Run", k, string.Empty, null);
        csc.moveCrouchButton = Kit.Button("Crouch", k, string.Empty, null);
        csc.moveTurnLeftButton = Kit.Button("TurnLeft", k, string.Empty, null);
        csc.moveTurnRightButton = Kit.Button("TurnRight", k, string.Empty, null);
        csc.moveLookUpButton = Kit.Button("LookUp", k, string.Empty, null);
        csc.moveLookDownButton = Kit.Button("LookDown", k, string.Empty, null);
        csc.interactionUseButton = Kit.Button("Use", k, string.Empty, null);
        csc.interactionCarryHoldButton = Kit.Button("Carry", k, string.Empty, null);
        csc.interactionCarryToggleButton = Kit.Button("CarryToggle", k, string.Empty, null);
        csc.interactionUseCarryButton = Kit.Button("CombinedUse", k, string.Empty, null);
        csc.interactionRotateObjectButton = Kit.Button("RotateObject", k, string.Empty, null);

        // MainParts builds the statistics panel under the canvas and hands it to the menu, whose
        // ShowStatistics method the Statistics button calls.
        menu.statisticsController = MainParts.Statistics(string.Empty, canvas.transform, config, true);
    }
}
