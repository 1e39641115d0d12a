/*
 * Drives the main and settings menus around a shared GameConfig asset. Awake loads saved config
 * data. If there is none, it fills in defaults and saves them. It then applies post-processing and
 * controls, builds the resolution list, and wires the toggle and measurement listeners. Slider
 * callbacks always refresh their labels but only write into the config while the custom difficulty
 * is selected. Showing the main menu saves the config again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MainMenue : MonoBehaviour
{
    public GameConfig config;
    public GameObject mainMenue;
    public GameObject settingsMenue;
    public StatisticsController statisticsController;
    public Toggle tutorialSwitch;

    public Slider musicSlider;
    public Slider soundFXSlider;

    /// <summary>
    /// Compared by reference with config.GetDifficulty() to decide whether the custom sliders are
    /// editable and may write their values into the config.
    /// </summary>
    public DifficultySetting customDifficulty;
    public Toggle[] difficultyToggles;
    
    public Toggle fullScreenToggle;

    public Toggle metricToggle;

    // Settings/Custom Difficulty Sliders
    public Slider gameLengthSlider;
    public Slider startIngredientSlider;
    public Slider processorSpeedSlider;
    public Slider shrinkingSpeedSlider;
    public Slider startHeightSlider;
    public Slider endHeightSlider;
    /// <summary>
    /// Filled in Awake in a fixed order: length, start ingredients, processor speed, shrink speed,
    /// start height, end height. CustomSettingsEnable walks this array and skips unassigned
    /// entries.
    /// </summary>
    private readonly Slider[] customSliders = new Slider[6];

    // Settings/Custom Difficulty/Curve settings
    public Toggle[] curveToggles;
    public Sprite[] curveSprites;
    public Image curveImage;
    public GameObject curveLabel;
    public Button curveButton;

    public TextMeshProUGUI difficultyText;

    // Settings/Display/Resolution settings
    public Dropdown resolutionDropdown;
    public Dropdown rateDropdown;
    public Dropdown qualityDropdown;
    /// <summary>
    /// Holds one entry per distinct width and height, each collecting every refresh rate reported
    /// for that size. Indices match the resolution dropdown's options.
    /// </summary>
    List<ResolutionOption> resolutions;

    private PostProcessingSettingsController postProcessingSettingsController;
    public ControlSettingsController controlSettingsController;

    private DataService dataService;

	// Use this for initialization
	void Awake () {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;
        // The time scale is reset to 1 so the menu runs at normal speed whatever value an earlier
        // scene left.
        Time.timeScale = 1f;

        // Load config from data
        GameConfigData configData = DataManager.GetConfig();
        if(configData != null)
        {
            config.Load(configData);
        }
        else // If no valid config data
        {
            // Metric units default to on for every system language except English.
            config.useMetricUnits = Application.systemLanguage != SystemLanguage.English;
            config.difficulty = 1;

            config.bgmVolume = 0f;
            config.sfxVolume = 0f;

            config.showDialog = true;

            config.headBopping = true;

            config.sandboxMode = false;

            config.mouseSensitivity = 2f;
            config.mouseInvertY = false;

            config.showReticle = false;

            // Default PostProcessing Settings
            PostProcessingSettings settings = new PostProcessingSettings();
            // Default post-processing values are copied field by field from preset index 2 into a
            // new settings object rather than assigning the preset itself.
            PostProcessingSettings proSettings = config.postProcessingPresets[2].preset;
            settings.ambientOcclusion = proSettings.ambientOcclusion;
            settings.antialiasing = proSettings.antialiasing;
            settings.bloom = proSettings.bloom;
            settings.depthOfField = proSettings.depthOfField;
            settings.motionBlur = proSettings.motionBlur;
            settings.screenSpaceReflection = proSettings.screenSpaceReflection;

            config.postProcessingSettings = settings;

            // Default Custom Difficulty
            config.customDifficulty.startHeight = config.difficulties[1].startHeight;
            config.customDifficulty.endHeight = config.difficulties[1].endHeight;
            config.customDifficulty.gameLength = config.difficulties[1].gameLength;
            config.customDifficulty.processorSpeedMultiplier = config.difficulties[1].processorSpeedMultiplier;
            config.customDifficulty.shrinkSpeed = config.difficulties[1].shrinkSpeed;
            config.customDifficulty.shrinkingCurve = config.difficulties[1].shrinkingCurve;

            // Custom Controls
            ConfigController cc = FindObjectOfType<ConfigController>();
            cc.ApplyDefaultControls();

            // Saving at once means the next launch finds config data and takes the load branch.
            DataManager.SaveConfig(config.ToData());
        }

        // Get Post Processing settings controller
        postProcessingSettingsController = FindObjectOfType<PostProcessingSettingsController>();
        postProcessingSettingsController.ApplySettings(config.postProcessingSettings);
        postProcessingSettingsController.UpdateProfile();

        // The tutorial toggle defaults to on when the preference has never been saved.
        tutorialSwitch.isOn = PlayerPrefs.GetInt("Tutorial", 1) == 1;

        // Get Control settings controller
        ConfigController controller = FindObjectOfType<ConfigController>();
        // Apply Controls
        controller.ApplyCustomControls();

        // Toggle to main menue and reset all
        controlSettingsController.Init();
        // The control settings panel is initialised and then hidden so only the main menu shows.
        // SwitchToMainMenue also saves the config, including any defaults just set.
        if (controlSettingsController.gameObject.activeSelf)
            controlSettingsController.gameObject.SetActive(false);
        SwitchToMainMenue();

        // Set difficulty text
        difficultyText.text = "Difficulty: " + config.GetDifficulty().description;

        // Add sliders to list
        customSliders[0] = gameLengthSlider;
        customSliders[1] = startIngredientSlider;
        customSliders[2] = processorSpeedSlider;
        customSliders[3] = shrinkingSpeedSlider;
        customSliders[4] = startHeightSlider;
        customSliders[5] = endHeightSlider;

        // Disable customization of settings
        CustomSettingsEnable(false);

        // Set state of difficulty toggles
        int diff = config.difficulty;
        for (int i = 0; i < difficultyToggles.Length; i++)
        {
            // Each toggle's label takes the matching difficulty description, so there must be no
            // more toggles than entries in config.difficulties. Only the saved index is switched
            // on.
            ScienceController.FindDeepChild(difficultyToggles[i].transform, "Label").GetComponent<Text>().text = config.difficulties[i].description;
            difficultyToggles[i].isOn = (i == diff);
        }

        // Resolution dropdown setup
        resolutions = new List<ResolutionOption>();
        resolutionDropdown.ClearOptions();
        rateDropdown.ClearOptions();
        List<string> options = new List<string>();
        int selectResolution = 0;
        // In windowed mode the size comes from the saved preferences, 640 by 480 if none, because
        // the monitor's resolution need not match the window.
        int currentScreenWidth = Screen.fullScreen ? Screen.currentResolution.width : PlayerPrefs.GetInt("ScreenWidth", 640);
        int currentScreenHeight = Screen.fullScreen ? Screen.currentResolution.height : PlayerPrefs.GetInt("ScreenHeight", 480);
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            var res = Screen.resolutions[i];
            bool resExists = false;
            // Screen.resolutions lists a size once per refresh rate, so sizes are merged. For
            // example, 1920x1080 at 60 and 144 Hz becomes one option holding rates [60, 144].
            foreach (var r in resolutions)
            {
                if (r.width == res.width && r.height == res.height)
                {
                    if (!r.refreshRates.Contains(res.refreshRate))
                        r.refreshRates.Add(res.refreshRate);
                    resExists = true;
                    break;
                }
            }
            if (!resExists)
            {
                var r = new ResolutionOption();
                r.width = res.width;
                r.height = res.height;
                r.refreshRates = new List<int>();
                r.refreshRates.Add(res.refreshRate);
                resolutions.Add(r);
                options.Add(res.width + " x " + res.height);
                if (res.width == currentScreenWidth && res.height == currentScreenHeight)
                {
                    // Options are added only for new entries, so the entry's list position equals
                    // its dropdown index.
                    selectResolution = resolutions.Count - 1;
                }
            }
        }
        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = selectResolution;
        resolutionDropdown.RefreshShownValue();
        // If already initialized, manually set resolution
        if (selectResolution == 0)
        {
            // SetResolution is called directly for index 0 so the rate dropdown is filled and the
            // size applied.
            SetResolution(selectResolution);
        }

        // Dropdown option indices map directly to quality levels, here and in SetQuality.
        qualityDropdown.value = QualitySettings.GetQualityLevel();
        qualityDropdown.RefreshShownValue();

        // Get unit event
        if (controller.onMeasurementChanged == null)
            controller.onMeasurementChanged = new MeasurementUpdateEvent();
        // Changing units elsewhere redraws the height labels, which format as metric or imperial
        // according to config.useMetricUnits.
        controller.onMeasurementChanged.AddListener(
            delegate (bool value)
            {
                UpdateSliderLabels();
            });

        fullScreenToggle.isOn = Screen.fullScreen;
        // The listener is added after isOn is set, so the initial state does not call
        // SetFullscreen.
        fullScreenToggle.onValueChanged.AddListener(SetFullscreen);

        // Init button curve functionality
        curveToggles[config.customDifficulty.shrinkingCurve].isOn = true;
        // The saved curve's toggle is switched on before any listener exists, so SetCurve is
        // called once directly to set the image and button text.
        SetCurve(config.customDifficulty.shrinkingCurve);
        for (int i = 0; i < curveToggles.Length; i++)
        {
            // Copying i into a local gives each delegate its own index; capturing the loop
            // variable would hand every toggle the final value. Only switching on reacts, since
            // switching off also raises the event.
            int index = i;
            curveToggles[i].onValueChanged.AddListener(
                delegate (bool isOn)
                {
                    if (isOn)
                        SetCurve(index);
                });
        }

        UpdateSliderLabels();
    }
    
    void Update()
    {
        // Reset lock state on mouse click
        if (Input.GetMouseButtonDown(0))
        {
            // A click leaves the cursor visible, unlocked in windowed mode and confined in full
            // screen.
            Cursor.lockState = Screen.fullScreen ? CursorLockMode.Confined : CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    public void SetQuality(int qualityIndex)
    {
        if(qualityIndex != QualitySettings.GetQualityLevel())
        {
            QualitySettings.SetQualityLevel(qualityIndex);

            // Post-processing presets sit one index above quality levels and are clamped to the
            // preset array. For example, quality 1 gives preset 2, and quality 5 with four presets
            // gives preset 3.
            int postProcessingSettingIndex = Mathf.Clamp(qualityIndex + 1, 0, config.postProcessingPresets.Length - 1);
            PostProcessingSettings postProcessingSettings = config.postProcessingPresets[postProcessingSettingIndex].preset;
            FindObjectOfType<PostProcessingSettingsController>().ApplySettings(postProcessingSettings);
        }
    }

    public void SetResolution(int resolutionIndex)
    {
        // The rate dropdown is rebuilt from this size's rates and preselects the one matching the
        // monitor's current rate, else the first.
        ResolutionOption res = resolutions[resolutionIndex];

        List<string> rateOptions = new List<string>();
        int curRate = 0;
        for (int i = 0; i < res.refreshRates.Count; i++)
        {
            int rate = res.refreshRates[i];
            if (rate == Screen.currentResolution.refreshRate)
            {
                curRate = i;
            }
            rateOptions.Add(rate + " Hz");
        }
        rateDropdown.ClearOptions();
        rateDropdown.AddOptions(rateOptions);
        rateDropdown.RefreshShownValue();
        rateDropdown.value = curRate;

        // Windowed mode always reapplies the size, while full screen does so only when the size
        // differs from the current resolution.
        if (!Screen.fullScreen || (Screen.currentResolution.width != res.width || Screen.currentResolution.height != res.height))
            Screen.SetResolution(res.width, res.height, Screen.fullScreen);
        // Only windowed sizes are saved, matching Awake, which reads these preferences only when
        // not in full screen.
        if (!Screen.fullScreen)
        {
            PlayerPrefs.SetInt("ScreenWidth", res.width);
            PlayerPrefs.SetInt("ScreenHeight", res.height);
        }
    }

    public void SetRefreshRate(int rateIndex)
    {
        // The rate index refers to the size currently selected in the resolution dropdown, so the
        // rate list must have been built by SetResolution for that size.
        ResolutionOption res = resolutions[resolutionDropdown.value];
        if(Screen.currentResolution.refreshRate != res.refreshRates[rateIndex])
            Screen.SetResolution(res.width, res.height, Screen.fullScreen, res.refreshRates[rateIndex]);
    }

    public void SetFullscreen(bool fullscreen)
    {
        Screen.fullScreen = fullscreen;
        // The cursor is unlocked after the switch; Update confines it again on the next click if
        // full screen is active.
        Cursor.lockState = CursorLockMode.None;
    }

    public void ChangeCurrentDifficulty(int index)
    {
        config.difficulty = index;

        // Custom sliders are editable only when the newly chosen difficulty is the
        // customDifficulty asset. UpdateSliders then moves every slider, and the change callbacks
        // update the labels but write back only for custom.
        CustomSettingsEnable(config.GetDifficulty() == customDifficulty);
        UpdateSliders();
        difficultyText.text = "Difficulty: " + config.GetDifficulty().description;
    }

    // Set bool for interactability for custom sliders
    public void CustomSettingsEnable(bool b)
    {
        foreach(Slider slider in customSliders)
        {
            if(slider)
                SliderEnabled(slider, b);
        }
        // The curve label and button are hidden, not just disabled, when custom is not selected.
        curveLabel.SetActive(b);
        curveButton.gameObject.SetActive(b);
    }

    public void LoadScenes()
    {
        // The tutorial choice is stored so Awake restores the toggle next time, and it decides
        // which scene replaces the menu.
        PlayerPrefs.SetInt("Tutorial", tutorialSwitch.isOn ? 1 : 0);
        if (tutorialSwitch.isOn)
        {
            SceneManager.LoadScene("Tutorial", LoadSceneMode.Single);
        }
        else
        {
            SceneManager.LoadScene("Main", LoadSceneMode.Single);
        }
    }

    public void SwitchToMainMenue()
    {
        if (settingsMenue)
        {
            settingsMenue.SetActive(false);
        }

        if (mainMenue)
        {
            mainMenue.SetActive(true);
        }

        // The config is saved every time the main menu is shown, including the call from Awake.
        GameConfigData data = config.ToData();
        DataManager.SaveConfig(data);
    }

    public void SwitchToSettingsMenue()
    {
        if (settingsMenue)
        {
            settingsMenue.SetActive(true);
        }

        if (mainMenue)
        {
            mainMenue.SetActive(false);
        }
    }

    public void ShowStatistics()
    {
        // The data service is created on first use and reused afterwards.
        if (dataService == null)
        {
            dataService = new DataService();
        }
        statisticsController.Display(dataService);
    }

    public void Quit()
    {
        Application.Quit();
    }

    // Event listener methods
    public void gameLengthChanged(float value)
    {
        // The slider value is stored truncated to a whole-number count, while the label shows the
        // raw value.
        UpdateSliderLabel(gameLengthSlider, "Processing Steps: " + value);

        // Custom difficulty must be selected to set any of these
        if (config.GetDifficulty() != customDifficulty)
            return;

        config.GetDifficulty().gameLength = (int)value;
    }

    public void startIngChanged(float value)
    {
        UpdateSliderLabel(startIngredientSlider, "Start Ingredients: " + value);

        // Custom difficulty must be selected to set any of these
        if (config.GetDifficulty() != customDifficulty)
            return;

        config.GetDifficulty().startIngredients = (int)value;
    }

    public void procSpeedChanged(float value)
    {
        // The slider holds tenths, so a value of 15 shows and stores 1.5.
        UpdateSliderLabel(processorSpeedSlider, "Processor Speed: " + value * .1f);

        // Custom difficulty must be selected to set any of these
        if (config.GetDifficulty() != customDifficulty)
            return;

        config.GetDifficulty().processorSpeedMultiplier = value * .1f;
    }

    public void shrinkFactorChanged(float value)
    {
        // Same tenths scaling as processor speed: slider 5 gives 0.5.
        UpdateSliderLabel(shrinkingSpeedSlider, "Shrinking Factor: " + value * .1f);

        // Custom difficulty must be selected to set any of these
        if (config.GetDifficulty() != customDifficulty)
            return;

        config.GetDifficulty().shrinkSpeed = value * .1f;
    }

    public void startHeightChanged(float value)
    {
        // Each slider step is 10 height units. Value 12 gives 120, shown as 1.20 m in metric
        // because the height is treated as centimetres.
        UpdateStartHeightLabel(value * 10f);

        // Custom difficulty must be selected to set any of these
        if (config.GetDifficulty() != customDifficulty)
            return;

        config.GetDifficulty().startHeight = value * 10f;
    }

    public void endHeightChanged(float value)
    {
        // The mapping is value*3+1, so slider 3 gives 10, shown as 10 cm in metric. UpdateSliders
        // inverts it with (endHeight-1)/3.
        UpdateEndHeightLabel(value * 3 + 1f);

        // Custom difficulty must be selected to set any of these
        if (config.GetDifficulty() != customDifficulty)
            return;

        config.GetDifficulty().endHeight = value * 3 + 1f;
    }

    //   ----   Custom Difficulty Control and Label   ----
    private void UpdateSliderLabel(Slider slider, string text)
    {
        slider.GetComponentInChildren<TextMeshProUGUI>().text = text;
    }

    private void UpdateStartHeightLabel(float value)
    {
        string heightString;
        if(config.useMetricUnits)
        {
            // Height is in centimetres and is shown in metres with two decimals, so 150 becomes
            // 1.50 m.
            heightString = string.Format("{0:0.00} m", value * 0.01f);
        }
        else
        {
            heightString = RulerHelper.ToImperial(value);
        }

        UpdateSliderLabel(startHeightSlider, "Start Height: " + heightString);
    }

    private void UpdateEndHeightLabel(float value)
    {
        string heightString;
        if (config.useMetricUnits)
        {
            // End height is rounded to whole centimetres, so 10.4 shows as 10 cm.
            heightString = Mathf.RoundToInt(value) + " cm";
        }
        else
        {
            heightString = RulerHelper.ToImperial(value);
        }

        UpdateSliderLabel(endHeightSlider, "End Height: " + heightString);
    }

    private void UpdateSliderLabels()
    {
        // Labels use the difficulty's stored values, which are already scaled, so processor speed
        // and shrink factor appear without the tenths conversion.
        DifficultySetting diff = config.GetDifficulty();

        UpdateSliderLabel(gameLengthSlider, "Processing Steps: " + diff.gameLength);
        UpdateSliderLabel(processorSpeedSlider, "Processor Speed: " + diff.processorSpeedMultiplier);
        UpdateSliderLabel(shrinkingSpeedSlider, "Shrinking Factor: " + diff.shrinkSpeed);

        UpdateStartHeightLabel(diff.startHeight);
        UpdateEndHeightLabel(diff.endHeight);
    }

    // Syncs sliders to the current difficulty
    public void UpdateSliders()
    {
        // Each slider gets the inverse of its callback mapping: tenths multiply by 10, start
        // height divides by 10, and end height subtracts 1 then divides by 3. For example,
        // endHeight 10 gives slider 3.
        DifficultySetting diff = config.GetDifficulty();

        processorSpeedSlider.value = diff.processorSpeedMultiplier * 10;
        startIngredientSlider.value = diff.startIngredients;
        gameLengthSlider.value = diff.gameLength;
        shrinkingSpeedSlider.value = diff.shrinkSpeed * 10;
        startHeightSlider.value = diff.startHeight / 10;
        endHeightSlider.value = (diff.endHeight - 1) / 3;
    }

    private void SliderEnabled(Slider slider, bool interactable)
    {
        // Set interactability
        slider.interactable = interactable;
    }

    public void SetCurve(int curveIndex)
    {
        // curveIndex must be a valid index into curveSprites. Indexes without a case, including 0,
        // are labelled Standard.
        curveImage.sprite = curveSprites[curveIndex];
        string name = string.Empty;
        switch(curveIndex)
        {
            case 1:
                name = "Linear";
                break;
            case 2:
                name = "Interval";
                break;
            case 3:
                name = "Wibbly Wobbly";
                break;
            default:
                name = "Standard";
                break;
        }
        curveButton.GetComponentInChildren<TextMeshProUGUI>(true).text = name;
        // The curve is written to the customDifficulty asset whichever difficulty is currently
        // selected.
        customDifficulty.shrinkingCurve = curveIndex;
    }

    public void LinkToTwitter(string name)
    {
        // Opens the profile page for the given handle with the platform's URL handler.
        Application.OpenURL("https://twitter.com/" + name);
    }
}
