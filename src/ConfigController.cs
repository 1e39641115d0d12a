/*
 * Keeps a GameConfig and the live settings in step. Start pushes each stored value into the audio
 * mixer, player controller and reticle, then mirrors it on its UI control and subscribes that
 * control to a setter. Every setter writes the config before applying the value. Some also raise
 * the config's onConfigChanged or this component's onMeasurementChanged, and the control and save
 * methods pass the config on to CustomInput and DataManager.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Carries true when metric units are selected and false for imperial.
/// </summary>
public class MeasurementUpdateEvent : UnityEvent<bool> { }

public class ConfigController : MonoBehaviour {
    public GameConfig config;
    public DifficultySetting customDifficulty;
    
    public FirstPersonController firstPersonController;
    public GameObject reticle;

    public AudioMixer audioMixer;
    public Slider bgmVolumeSlider;
    public Slider sfxVolumeSlider;
    public Toggle showDialogsToggle;
    public Toggle headBoppingToggle;
    public Slider mouseSensitivitySlider;
    public Toggle mouseInvertYToggle;
    public Toggle showReticleToggle;
    public Slider[] customSliders;
    public Toggle measurementMetricToggle;
    public Toggle measurementImperialToggle;
    public Toggle postFxToggle;
    public Toggle sandboxModeToggle;

    public MeasurementUpdateEvent onMeasurementChanged;

    /// <summary>
    /// Created here when not assigned, so UseImperialUnits can invoke it without a null check.
    /// </summary>
    private void Awake() {
        if (onMeasurementChanged == null) {
            onMeasurementChanged = new MeasurementUpdateEvent();
        }
    }

    private void Start() {
        // Without a config, nothing is applied and no UI control gets a listener.
        if (!config) {
            return;
        }

        // Init ExposedParameters according to GameConfig
        SetBgmVolume(config.bgmVolume);
        if (bgmVolumeSlider) {
            // The value is set before the listener is added, so this assignment does not run the
            // setter a second time. The same order holds for every control below.
            bgmVolumeSlider.value = config.bgmVolume;
            bgmVolumeSlider.onValueChanged.AddListener(SetBgmVolume);
        }

        SetSfxVolume(config.sfxVolume);
        if (sfxVolumeSlider) {
            sfxVolumeSlider.value = config.sfxVolume;
            sfxVolumeSlider.onValueChanged.AddListener(SetSfxVolume);
        }

        SetMouseSensitivity(config.mouseSensitivity);
        if (mouseSensitivitySlider) {
            mouseSensitivitySlider.value = config.mouseSensitivity;
            mouseSensitivitySlider.onValueChanged.AddListener(SetMouseSensitivity);
        }

        SetMouseInvertY(config.mouseInvertY);
        if (mouseInvertYToggle) {
            mouseInvertYToggle.isOn = config.mouseInvertY;
            mouseInvertYToggle.onValueChanged.AddListener(SetMouseInvertY);
        }

        SetShowDialog(config.showDialog);
        if (showDialogsToggle) {
            showDialogsToggle.isOn = config.showDialog;
            showDialogsToggle.onValueChanged.AddListener(SetShowDialog);
        }

        SetHeadBopping(config.headBopping);
        if (headBoppingToggle) {
            headBoppingToggle.isOn = config.headBopping;
            headBoppingToggle.onValueChanged.AddListener(SetHeadBopping);
        }

        SetShowReticle(config.showReticle);
        if (showReticleToggle) {
            showReticleToggle.isOn = config.showReticle;
            showReticleToggle.onValueChanged.AddListener(SetShowReticle);
        }

        // Both unit toggles are only set to match the config here; this method attaches no
        // listener to them.
        if (measurementMetricToggle) {
            measurementMetricToggle.isOn = config.useMetricUnits;
        }

        if (measurementImperialToggle) {
            measurementImperialToggle.isOn = !config.useMetricUnits;
        }

        if (postFxToggle) {
            postFxToggle.isOn = config.doPostFX;
            postFxToggle.onValueChanged.AddListener(UsePostFX);
        }

        if (sandboxModeToggle) {
            sandboxModeToggle.isOn = config.sandboxMode;
            sandboxModeToggle.onValueChanged.AddListener(PlayInSandboxMode);
        }
    }

    public void SetBgmVolume(float volume) {
        config.bgmVolume = volume;
        // The slider value reaches the mixer's exposed parameter unconverted, so the slider range
        // must use that parameter's units.
        audioMixer.SetFloat("bgmVolume", volume);
    }

    public void SetSfxVolume(float volume) {
        config.sfxVolume = volume;
        audioMixer.SetFloat("sfxVolume", volume);
    }

    public void SetMouseSensitivity(float sensitivity) {
        config.mouseSensitivity = sensitivity;
        if (firstPersonController) {
            firstPersonController.SetMouseSensitivity(sensitivity);
        }
    }

    public void SetMouseInvertY(bool invertY) {
        config.mouseInvertY = invertY;
        if (firstPersonController) {
            firstPersonController.SetMouseInvertY(invertY);
        }
    }

    public void SetShowDialog(bool show) {
        config.showDialog = show;
    }

    public void SetHeadBopping(bool headBopping) {
        config.headBopping = headBopping;
        if (firstPersonController) {
            firstPersonController.SetUseHeadBop(config.headBopping);
        }
    }

    public void SetShowReticle(bool show) {
        config.showReticle = show;
        if (reticle) {
            reticle.SetActive(show);
        }
    }

    public void UseImperialUnits(bool useImperialUnits) {
        config.useMetricUnits = !useImperialUnits;
        onMeasurementChanged.Invoke(!useImperialUnits);
    }

    /// <summary>
    /// Unlike SetShowDialog, this also raises onConfigChanged for listeners on the config.
    /// </summary>
    public void UseDialogues(bool dialogues) {
        config.showDialog = dialogues;
        config.onConfigChanged.Invoke();
    }

    public void UsePostFX(bool postFX) {
        config.doPostFX = postFX;
        config.onConfigChanged.Invoke();
    }

    public void PlayInSandboxMode(bool sandboxMode) {
        config.sandboxMode = sandboxMode;
        config.onConfigChanged.Invoke();
    }

    public void ApplyDefaultControls() {
        CustomInput.SetAxises(config.inputAxises);
        if (config.defaultControls != null) {
            foreach (KeyMapping mapping in config.defaultControls) {
                CustomInput.SetMapping(mapping.name, mapping.key);
            }
        }
    }

    public void ApplyCustomControls() {
        // Defaults go in first, so any input absent from customControls keeps its default key
        // while custom mappings overwrite the rest.
        ApplyDefaultControls();
        if (config.customControls != null) {
            foreach (KeyMapping mapping in config.customControls) {
                CustomInput.SetMapping(mapping.name, mapping.key);
            }
        }
    }

    public void SaveConfig() {
        // The config is converted to a GameConfigData before DataManager stores it.
        GameConfigData data = config.ToData();
        DataManager.SaveConfig(data);
    }
}
