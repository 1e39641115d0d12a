/*
 * Links the post-processing options menu to GameConfig and a post-processing profile. Awake fills
 * the quality dropdown with each preset name plus a final "Custom" entry, shows the saved
 * settings, then subscribes to control changes. Picking a preset copies it into
 * config.postProcessingSettings and moves every control to match. Changing one control edits that
 * field, and UpdateQuality reselects the matching preset or falls back to Custom. UpdateProfile
 * pushes the current settings into the profile's effect models.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static UnityEngine.PostProcessing.AntialiasingModel;

/// <summary>
/// A named settings bundle listed in the quality dropdown.
/// </summary>
[Serializable]
public class PostProcessingPreset {
    public string name;
    public PostProcessingSettings preset;
}

[Serializable]
public class PostProcessingSettings {
    /// <summary>
    /// Dropdown indices where 0 turns the effect off; higher values pick quality in the Update
    /// methods below.
    /// </summary>
    public int antialiasing = 0;
    public int ambientOcclusion = 0;
    public int screenSpaceReflection = 0;
    public bool bloom = false;
    public bool motionBlur = false;
    public bool depthOfField = false;

    /// <summary>
    /// Value equality over all six fields lets UpdateQuality match the current settings, a separate
    /// copy, against each preset.
    /// </summary>
    public override bool Equals(object obj) {
        PostProcessingSettings other = obj as PostProcessingSettings;
        if (other == null)
            return false;
        return antialiasing == other.antialiasing &&
               ambientOcclusion == other.ambientOcclusion &&
               screenSpaceReflection == other.screenSpaceReflection &&
               bloom == other.bloom &&
               motionBlur == other.motionBlur &&
               depthOfField == other.depthOfField;
    }
}

public class PostProcessingSettingsController : MonoBehaviour
{
    public GameConfig config;
    public PostProcessingProfile profile;
    public Dropdown qualityDropdown;
    public Dropdown antialiasingDropdown;
    public Dropdown ambientOcclusionDropdown;
    public Dropdown reflectionsDropdown;
    public Toggle bloomToggle;
    public Toggle motionBlurToggle;
    public Toggle depthOfFieldToggle;

    void Awake() {
        if (qualityDropdown) {
            qualityDropdown.ClearOptions();

            List<string> names = new List<string>();
            for (int i = 0; i < config.postProcessingPresets.Length; i++) {
                names.Add(config.postProcessingPresets[i].name);
            }
            // Custom is last, so its index equals the preset count; UpdateQuality and
            // OnQualityChanged rely on that.
            names.Add("Custom");

            qualityDropdown.AddOptions(names);
            qualityDropdown.RefreshShownValue();

            // Runs before the listeners below are added, so setting the controls here fires no
            // change handlers.
            ApplySettings(config.postProcessingSettings);
        }

        if (qualityDropdown)
            qualityDropdown.onValueChanged.AddListener(OnQualityChanged);
        if (antialiasingDropdown)
            antialiasingDropdown.onValueChanged.AddListener(OnAntialiasingChanged);
        if (ambientOcclusionDropdown)
            ambientOcclusionDropdown.onValueChanged.AddListener(OnAmbientOcclusionChanged);
        if (reflectionsDropdown)
            reflectionsDropdown.onValueChanged.AddListener(OnReflectionsChanged);
        if (bloomToggle)
            bloomToggle.onValueChanged.AddListener(OnBloomChanged);
        if (motionBlurToggle)
            motionBlurToggle.onValueChanged.AddListener(OnMotionBlurChanged);
        if (depthOfFieldToggle)
            depthOfFieldToggle.onValueChanged.AddListener(OnDepthOfFieldChanged);
    }

    public void ApplySettings(PostProcessingSettings preset) {
        // Stores a copy, so later control changes leave the preset itself untouched.
        config.postProcessingSettings = JsonUtility.FromJson<PostProcessingSettings>(JsonUtility.ToJson(preset));

        // Once listeners exist, these assignments may invoke the change handlers, which store the
        // same values again and re-run UpdateQuality.
        antialiasingDropdown.value = preset.antialiasing;
        ambientOcclusionDropdown.value = preset.ambientOcclusion;
        reflectionsDropdown.value = preset.screenSpaceReflection;

        bloomToggle.isOn = preset.bloom;
        motionBlurToggle.isOn = preset.motionBlur;
        depthOfFieldToggle.isOn = preset.depthOfField;

        UpdateQuality();
    }

    public void UpdateQuality() {
        if (!qualityDropdown)
            return;
        bool found = false;
        // The first preset equal to the current settings wins, e.g. a match with preset 1 selects
        // index 1, and no match selects the trailing Custom entry.
        for (int i = 0; i < config.postProcessingPresets.Length; ++i) {
            if (config.postProcessingSettings.Equals(config.postProcessingPresets[i].preset)) {
                qualityDropdown.value = i;
                found = true;
                break;
            }
        }

        if (!found) {
            qualityDropdown.value = qualityDropdown.options.Count - 1;
        }
        qualityDropdown.RefreshShownValue();
    }

    public void UpdateProfile() {
        // Does nothing without a profile; the handlers here do not call it, so profile changes
        // wait for an explicit call.
        if (!profile)
            return;
        UpdateAntialiasing();
        UpdateAmbientOcclusion();
        UpdateReflection();
        UpdateBloom();
        UpdateMotionBlur();
        UpdateDepthOfField();
    }

    private void UpdateAntialiasing() {
        var value = config.postProcessingSettings.antialiasing;
        // The model settings are a struct, so they are changed on a local copy and written back
        // whole below.
        Settings settings = profile.antialiasing.settings;
        if (config.postProcessingSettings.antialiasing == 0) {
            profile.antialiasing.enabled = false;
        } else {
            profile.antialiasing.enabled = true;
            // Index 2 picks FXAA; any other non-zero index, such as 1 or 3, picks SMAA.
            settings.method = value == 2 ? Method.Fxaa : Method.Smaa;
        }
        profile.antialiasing.settings = settings;
    }

    private void UpdateAmbientOcclusion() {
        var value = config.postProcessingSettings.ambientOcclusion;
        AmbientOcclusionModel.Settings settings = profile.ambientOcclusion.settings;
        if (config.postProcessingSettings.ambientOcclusion == 0) {
            profile.ambientOcclusion.enabled = false;
        } else {
            profile.ambientOcclusion.enabled = true;
            // Index 1 gives Low, 2 Medium and 3 High with downsampling; indices above 3 also
            // downsample but fall to Low.
            settings.downsampling = value > 2;

            switch (value) {
                case 2:
                    settings.sampleCount = AmbientOcclusionModel.SampleCount.Medium;
                    break;
                case 3:
                    settings.sampleCount = AmbientOcclusionModel.SampleCount.High;
                    break;
                default:
                    settings.sampleCount = AmbientOcclusionModel.SampleCount.Low;
                    break;
            }
        }
        profile.ambientOcclusion.settings = settings;
    }

    private void UpdateReflection() {
        var value = config.postProcessingSettings.screenSpaceReflection;
        ScreenSpaceReflectionModel.Settings settings = profile.screenSpaceReflection.settings;
        if (config.postProcessingSettings.screenSpaceReflection == 0) {
            profile.screenSpaceReflection.enabled = false;
        } else {
            profile.screenSpaceReflection.enabled = true;
            // Index 2 gives high-resolution reflections; any other non-zero index gives low.
            settings.reflection.reflectionQuality = value == 2 ?
                ScreenSpaceReflectionModel.SSRResolution.High:
                ScreenSpaceReflectionModel.SSRResolution.Low
            ;
        }
        profile.screenSpaceReflection.settings = settings;
    }

    private void UpdateBloom() {
        profile.bloom.enabled = config.postProcessingSettings.bloom;
    }

    private void UpdateMotionBlur() {
        profile.motionBlur.enabled = config.postProcessingSettings.motionBlur;
    }

    private void UpdateDepthOfField() {
        profile.depthOfField.enabled = config.postProcessingSettings.depthOfField;
    }

    public void OnQualityChanged(int index) {
        // Picking the trailing Custom entry is ignored, so the current settings stay as they are.
        if (index >= config.postProcessingPresets.Length)
            return;
        ApplySettings(config.postProcessingPresets[index].preset);
    }

    /// <summary>
    /// Each control handler stores its raw index or state, then UpdateQuality retargets the quality
    /// dropdown; e.g. toggling bloom on a preset switches it to Custom.
    /// </summary>
    public void OnAntialiasingChanged(int index) {
        config.postProcessingSettings.antialiasing = index;
        UpdateQuality();
    }

    public void OnAmbientOcclusionChanged(int index) {
        config.postProcessingSettings.ambientOcclusion = index;
        UpdateQuality();
    }

    public void OnReflectionsChanged(int index) {
        config.postProcessingSettings.screenSpaceReflection = index;
        UpdateQuality();
    }

    public void OnBloomChanged(bool isOn) {
        config.postProcessingSettings.bloom = isOn;
        UpdateQuality();
    }

    public void OnMotionBlurChanged(bool isOn) {
        config.postProcessingSettings.motionBlur = isOn;
        UpdateQuality();
    }

    public void OnDepthOfFieldChanged(bool isOn) {
        config.postProcessingSettings.depthOfField = isOn;
        UpdateQuality();
    }
}
