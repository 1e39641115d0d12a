/*
 * Tests the title scene end to end through the GameTest harness. Each test calls Start to load the
 * menu and drives the UI with Run command strings such as click, set, key and hover. It then
 * checks widget state, the audio mixer, screen and quality settings, and the config that
 * DataManager stores. Several tests call Start again after a save, because the stored config
 * carries across Start calls within a test and the next load must read it back. The three helpers
 * read the text under a named transform, a dropdown caption and an exposed mixer parameter.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class TitleSceneTests : GameTest
{
    /// <summary>
    /// Returns the first TextMeshProUGUI text found on or under the named transform, so for slider
    /// rows it reads the whole composed caption, such as "End Height: 20 cm".
    /// </summary>
    private static string Label(string name)
    {
        return Find<Transform>(name).GetComponentInChildren<TextMeshProUGUI>().text;
    }

    private static string Caption(string name)
    {
        return Find<Dropdown>(name).captionText.text;
    }

    private static float Mixer(string name)
    {
        float value;
        // GetFloat returns false for a parameter that is not exposed, so the assert fails the test
        // instead of letting it compare an unset value.
        Assert.True(Assets.mixer.GetFloat(name, out value));
        return value;
    }

    [Fact]
    public void FirstStartSavesTheDefaultsAndTheNextStartLoadsTheSavedConfig()
    {
        // With nothing stored yet, the first Start writes the default config, which the asserts
        // below read back.
        Start();
        GameConfigData saved = DataManager.GetConfig();
        Assert.Equal(1, saved.difficulty);
        Assert.Equal(new[] { 0f, 0f, 2f }, new[] { saved.bgmVolume, saved.sfxVolume, saved.mouseSensitivity });
        Assert.True(saved.showDialog && saved.headBopping && !saved.sandboxMode && !saved.mouseInvertY && !saved.showReticle);
        // Metric units are on by default for every system language except English.
        Assert.Equal(Application.systemLanguage != SystemLanguage.English, saved.useMetricUnits);
        // The default post-processing settings equal preset 2, which the settings panel later
        // shows as High.
        Assert.Equal(Assets.config.postProcessingPresets[2].preset, saved.postProcessingSettings);
        Assert.Equal(new[] { 5f, 180f, 12f }, new[] { saved.customDifficulty.gameLength, saved.customDifficulty.startHeight, saved.customDifficulty.endHeight });

        saved.difficulty = 2;
        saved.bgmVolume = -30f;
        saved.customDifficulty.gameLength = 9;
        DataManager.SaveConfig(saved);
        // The second Start must load the edited values: difficulty 2 shows as Hard, the bgm volume
        // reaches the mixer before Settings is opened, and the custom game length is copied into
        // Assets.config.
        Start();
        Assert.Contains("DifficultyText: Difficulty: Hard", Screen());
        Assert.True(Find<Toggle>("Difficulty2").isOn);
        Assert.Equal(-30f, Mixer("bgmVolume"));
        Run("click Settings");
        Assert.Equal(-30f, Find<Slider>("MusicVolume").value);
        Assert.Equal(9, Assets.config.customDifficulty.gameLength);
    }

    [Fact]
    public void SettingsAndBackSwitchPanelsAndBackSavesTheConfig()
    {
        Start();
        // Changes made on the open settings panel are not saved yet, so the stored difficulty
        // stays 1 until Back is clicked.
        Run("click Settings", "set Difficulty0 on", "set MusicVolume -12");
        Assert.Null(GameObject.Find("Play"));
        Assert.Equal(1, DataManager.GetConfig().difficulty);

        Run("click Back");
        Assert.Null(GameObject.Find("Back"));
        Assert.NotNull(GameObject.Find("Play"));
        Assert.Equal(0, DataManager.GetConfig().difficulty);
        Assert.Equal(-12f, DataManager.GetConfig().bgmVolume);
    }

    [Fact]
    public void OnlyTheCustomDifficultyIsEditableAndItsLabelsFollowTheUnits()
    {
        Start();
        var menu = Object.FindObjectOfType<MainMenue>();
        DifficultySetting custom = Assets.config.customDifficulty;
        // A preset difficulty locks the sliders and shows that preset's values (Easy: game length
        // 3, end height 20 cm), and the Curve button is hidden.
        Run("click Settings", "set Metric on", "set Difficulty0 on");
        Assert.Equal("Difficulty: Easy", menu.difficultyText.text);
        Assert.False(Find<Slider>("GameLength").interactable);
        Assert.Equal(3f, Find<Slider>("GameLength").value);
        Assert.Equal("End Height: 20 cm", Label("EndHeight"));
        Assert.Null(GameObject.Find("Curve"));

        // Slider positions are scaled: processor speed 15 becomes a multiplier of 1.5, and start
        // height 15 becomes 150 cm. The end height set to 5 is read back as 16.
        Run("set Difficulty3 on", "set GameLength 8", "set ProcessorSpeed 15", "set StartHeight 15", "set EndHeight 5");
        Assert.Equal("Difficulty: Custom", menu.difficultyText.text);
        Assert.True(Find<Slider>("GameLength").interactable);
        Assert.Equal(new[] { 8f, 1.5f, 150f, 16f }, new[] { custom.gameLength, custom.processorSpeedMultiplier, custom.startHeight, custom.endHeight });
        Assert.Equal("Processor Speed: 1.5", Label("ProcessorSpeed"));
        // Metric labels show metres with two decimals above the centimetre range: 150 cm reads as
        // "1.50 m", while 16 cm stays "16 cm".
        Assert.Equal("Start Height: 1.50 m", Label("StartHeight"));
        Assert.Equal("End Height: 16 cm", Label("EndHeight"));
        Run("set Imperial on");
        // Imperial labels cut the inches rather than round them: 150 cm is about 59.1 in, which
        // shows as 4' 11", and 16 cm is about 6.3 in, which shows as 6".
        Assert.Equal("Start Height: 4' 11\"", Label("StartHeight"));
        Assert.Equal("End Height: 6\"", Label("EndHeight"));

        // Picking Curve2 closes the curve panel and stores index 2, and both the label and the
        // sprite follow that same index.
        Run("click Curve", "click Curve2");
        Assert.Null(GameObject.Find("CurvePanel"));
        Assert.Equal(2, custom.shrinkingCurve);
        Assert.Equal("Interval", Label("Curve"));
        Assert.Same(Assets.curveSprites[2], Find<Image>("CurveImage").sprite);

        // Switching back to a preset only shows its values (Normal game length 5); it leaves the
        // custom values and the presets themselves unchanged.
        Run("set Difficulty1 on");
        Assert.Equal(5f, Find<Slider>("GameLength").value);
        Assert.Equal(8, custom.gameLength);
        Assert.Equal(3, Assets.config.difficulties[0].gameLength);
    }

    [Fact]
    public void ResolutionRateFullscreenAndQualityApplyAndTheWindowedSizeIsRemembered()
    {
        Start();
        Run("click Settings");
        // The refresh-rate options depend on the chosen size: 1920 x 1080 offers 60 and 144 Hz,
        // while 2560 x 1440 offers a single rate.
        Assert.Equal(new[] { "1280 x 720", "1920 x 1080", "2560 x 1440" }, Find<Dropdown>("Resolution").options.Select(o => o.text));
        Run("set Resolution 1", "set RefreshRate 1");
        Assert.Equal(new[] { "60 Hz", "144 Hz" }, Find<Dropdown>("RefreshRate").options.Select(o => o.text));
        Assert.Equal(new[] { 1920, 1080, 144 }, new[] { UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.currentResolution.refreshRate });

        Run("set Fullscreen on", "set Resolution 2", "set Quality 0");
        Assert.True(UnityEngine.Screen.fullScreen);
        Assert.Equal(2560, UnityEngine.Screen.currentResolution.width);
        Assert.Single(Find<Dropdown>("RefreshRate").options);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        // Setting the quality level to 0 also moves the post-processing preset caption to Medium.
        Assert.Equal("Medium", Caption("PostProcessing"));

        // After a restart the windowed size of 1920 x 1080 (index 1) is restored, even though the
        // last fullscreen choice was 2560.
        Start();
        Run("click Settings");
        Assert.Equal(1, Find<Dropdown>("Resolution").value);
        Assert.Equal(1920, UnityEngine.Screen.width);
    }

    [Fact]
    public void PresetSetsTheControlsAndProfileAndAnEditShowsCustom()
    {
        Start();
        Run("click Settings");
        Assert.Equal("High", Caption("PostProcessing"));
        // Preset 3 sets antialiasing to 3, ambient occlusion and reflections to 2, and turns on
        // all three effect toggles.
        Run("set PostProcessing 3");
        Assert.Equal(new[] { 3, 2, 2 }, new[] { "Antialiasing", "AmbientOcclusion", "Reflections" }.Select(n => Find<Dropdown>(n).value));
        Assert.All(new[] { "Bloom", "MotionBlur", "DepthOfField" }, n => Assert.True(Find<Toggle>(n).isOn));

        // The profile follows the saved settings when the menu loads.
        Run("click Back");
        Start();
        PostProcessingProfile profile = Object.FindObjectOfType<PostProcessingSettingsController>().profile;
        Assert.True(profile.antialiasing.enabled && profile.ambientOcclusion.enabled && profile.screenSpaceReflection.enabled);
        // The dropdown values map onto the profile: antialiasing 3 is SMAA, ambient occlusion 2 is
        // the medium sample count, and reflections 2 is the high resolution.
        Assert.Equal(AntialiasingModel.Method.Smaa, profile.antialiasing.settings.method);
        Assert.Equal(AmbientOcclusionModel.SampleCount.Medium, profile.ambientOcclusion.settings.sampleCount);
        Assert.Equal(ScreenSpaceReflectionModel.SSRResolution.High, profile.screenSpaceReflection.settings.reflection.reflectionQuality);
        Assert.True(profile.bloom.enabled && profile.motionBlur.enabled && profile.depthOfField.enabled);

        Run("click Settings");
        Assert.Equal("Ultra", Caption("PostProcessing"));
        // Editing any single control so that it no longer matches a preset switches the caption to
        // Custom.
        Run("set DepthOfField off");
        Assert.Equal("Custom", Caption("PostProcessing"));
    }

    [Fact]
    public void OptionsReachTheMixerAndConfigAndAreSaved()
    {
        Start();
        bool? metricEvent = null;
        // The listener records the last measurement event, so switching to Imperial must leave it
        // false.
        Object.FindObjectOfType<ConfigController>().onMeasurementChanged.AddListener(metric => metricEvent = metric);
        Run("click Settings", "set Metric on", "set MusicVolume -20", "set SfxVolume -40", "set MouseSensitivity 5", "set InvertY on",
            "set ShowDialogs off", "set HeadBob off", "set Reticle on", "set PostFX off", "set Sandbox on");
        Assert.Equal(-20f, Mixer("bgmVolume"));
        Assert.Equal(-40f, Mixer("sfxVolume"));
        // The default start height of 180 cm shows as 1.80 m; in imperial it is 70.9 in, which is
        // cut down to 5' 10" rather than rounded up to 5' 11".
        Assert.Equal("Start Height: 1.80 m", Label("StartHeight"));
        Run("set Imperial on");
        Assert.False(metricEvent);
        Assert.Equal("Start Height: 5' 10\"", Label("StartHeight"));

        Run("click Back");
        GameConfigData saved = DataManager.GetConfig();
        Assert.Equal(new[] { -20f, -40f, 5f }, new[] { saved.bgmVolume, saved.sfxVolume, saved.mouseSensitivity });
        Assert.True(saved.mouseInvertY && !saved.showDialog && !saved.headBopping && saved.showReticle);
        Assert.True(!saved.useMetricUnits && !saved.doPostFX && saved.sandboxMode);

        // In the level, Reticle on shows the HUD's crosshair; off hides it, whatever the HUD does to its icon.
        Run("set Tutorial off", "click Play", "wait 2");
        Assert.NotNull(GameObject.Find("Crosshair"));
        // Escape and SandboxMenu lead back to a menu with Settings, where Reticle is turned off
        // before the level is played again.
        Run("key Escape", "click SandboxMenu", "click Settings", "set Reticle off", "click Back", "click Play", "wait 2");
        Assert.Null(GameObject.Find("Crosshair"));
        Assert.Null(GameObject.Find("Reticle"));
    }

    [Fact]
    public void RebindingTakesTheKeyFromOtherActionsEscapeKeepsItAndItIsSaved()
    {
        Start();
        Run("click Settings", "click Controls", "click Forward");
        // While a binding waits for a key, its label shows "?".
        Assert.Equal("?", Label("Forward"));
        Run("key UpArrow");
        Assert.Equal("UpArrow", Label("Forward"));
        // Binding S to Forward takes S away from Backward, which is left with KeyCode.None and an
        // empty label.
        Run("click Forward", "key S");
        Assert.Equal("S", Label("Forward"));
        Assert.Equal(string.Empty, Label("Backward"));
        Assert.Equal(KeyCode.None, CustomInput.GetKeyCode("Backward"));
        // Escape cancels the pending rebind and keeps the earlier key.
        Run("click Forward", "key Escape");
        Assert.Equal("S", Label("Forward"));

        Run("click CloseControls");
        KeyMapping[] saved = DataManager.GetConfig().customControls;
        // Closing the controls panel saves both mappings, the freed action included as None.
        Assert.Equal(new[] { "Forward:S", "Backward:None" }, saved.Select(m => m.name + ":" + m.key));
        Start();
        Run("click Settings", "click Controls");
        Assert.Equal("S", Label("Forward"));
        Assert.Equal(KeyCode.S, CustomInput.GetKeyCode("Forward"));
    }

    [Fact]
    public void StatisticsListAndGraphShowTheChosenDataAndClearEmptiesTheStore()
    {
        // Plays are written to the store before Start so that the statistics screen loads them.
        // The second argument selects the difficulty (1 Normal, 0 Easy), the third is the height
        // in cm and the fourth is the time in seconds.
        var data = new DataService();
        data.AddPlay(1, 1, 150f, 300f, true);
        data.AddPlay(1, 1, 120f, 200f, true);
        data.AddPlay(1, 0, 170f, 250f, true);
        data.AddPlay(1, 1, 100f, 400f, false);
        data.AddPlay(1, 1, 140f, 180f, true); // the latest: the current play
        Start();
        Run("click Settings", "set Metric on", "click Back", "click Statistics");
        Transform content = Find<ScrollRect>("StatisticsList").content;
        Func<StatisticsListEntry[]> entries = () => content.GetComponentsInChildren<StatisticsListEntry>();
        Func<string[]> rows = () => entries().Select(e => e.positionLabel.text + " " + e.difficultyLabel.text + " " + e.dataLabel.text).ToArray();
        Func<int> marked = () => Array.FindIndex(entries(), e => e.dataLabel.color == e.highlightColor);

        // The default view filters to Normal and ranks by height from highest: 150, 140, 120. The
        // Easy play and the play added with false are left out, and the current play (140) is
        // highlighted.
        Assert.Equal(new[] { "1. Normal 150.00 cm", "2. Normal 140.00 cm", "3. Normal 120.00 cm" }, rows());
        Assert.Equal(1, marked());
        Assert.Equal("140.00 cm", Label("BarLabel"));
        // The max label shows the highest value without decimals: "150 cm".
        Assert.Equal("150 cm", Label("MaxLabel"));

        Run("set StatisticsType 2", "set StatisticsDifficulty 0");
        // Time ranks from lowest, and difficulty 0 includes both difficulties. In this format 180
        // s shows as 03:00:00 and 300 s as 05:00:00, and the current play (180 s) comes first.
        Assert.Equal(new[] { "1. Normal 03:00:00", "2. Normal 03:20:00", "3. Easy 04:10:00", "4. Normal 05:00:00" }, rows());
        Assert.Equal(0, marked());
        Assert.Equal("05:00:00", Label("MaxLabel"));
        Run("set StatisticsType 1");
        Assert.Equal(new[] { "1. Normal 120.00 cm", "2. Normal 140.00 cm", "3. Normal 150.00 cm", "4. Easy 170.00 cm" }, rows());

        // Type 3 lists all five plays in the order they were added. The play added with false is
        // grey at index 3, and the current play is last at index 4.
        Run("set StatisticsType 3");
        Assert.Equal(new[] { "1.", "2.", "3.", "4.", "5." }, entries().Select(e => e.positionLabel.text));
        Assert.Equal(4, marked());
        Assert.Equal(Color.gray, entries()[3].dataLabel.color);
        Assert.Equal(5, Find<StatisticsGraph>("StatisticsGraph").graphContainer.GetComponentsInChildren<StatisticsGraphBar>().Length);
        // Hovering a bar shows that bar's value (the first play, 150 cm); leaving the bars returns
        // the label to the current play.
        Run("hover Bar(Clone)");
        Assert.Equal("150.00 cm", Label("BarLabel"));
        Run("hover none");
        Assert.Equal("140.00 cm", Label("BarLabel"));

        Run("click StatisticsClear");
        // Clear empties the whole store, so a fresh DataService returns no history.
        Assert.Empty(new DataService().GetHistory(-1, 10));
    }

    [Fact]
    public void PlayFollowsTheRememberedTutorialSwitchQuitEndsAndTheLinkPrints()
    {
        Start();
        Run("click Twitter");
        // Clicking the social link prints its address to the captured output.
        Assert.Contains("https://twitter.com/ShrinkingLab", output.ToString());
        Assert.True(Find<Toggle>("Tutorial").isOn);
        Run("set Tutorial off", "click Play");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<MainMenue>());

        Start();
        // The tutorial toggle defaults to on, and the last choice is remembered across Start.
        Assert.False(Find<Toggle>("Tutorial").isOn);
        Run("set Tutorial on", "click Play");
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);

        Start();
        Run("click Quit");
        // Quit only sets the host's quit flag, which the test reads.
        Assert.True(Host.quitRequested);
    }
}
