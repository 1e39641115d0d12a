/*
 * Holds the game's settings as a ScriptableObject asset and converts them to and from a
 * GameConfigData snapshot for saving. Load copies each saved field in and rebuilds the custom
 * difficulty. ToData copies the fields out and, when CustomInput reports a mapping, stores only
 * the key bindings that differ from defaultControls or are absent from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[CreateAssetMenu(menuName = "Game Config")]
public class GameConfig : ScriptableObject {
    // Settings
    public bool showDialog = true;
    public bool headBopping = true;
    public bool useMetricUnits = true;
    public bool doPostFX = true;
    public float masterVolume = 1f;
    public float bgmVolume = 1f;
    public float sfxVolume = 1f;
    public float mouseSensitivity = 2f;
    public bool mouseInvertY = false;
    public bool showReticle = false;
    public AnimationCurve[] shrinkingCurves;
    public DifficultySetting[] difficulties;
    public DifficultySetting customDifficulty;
    public int difficulty;
    public PostProcessingPreset[] postProcessingPresets;
    public PostProcessingSettings postProcessingSettings;

    public CustomInput.Axis[] inputAxises;

    public KeyMapping[] defaultControls;
    public KeyMapping[] customControls;

    public bool sandboxMode;
    public UnityEvent onConfigChanged;

    public DifficultySetting GetDifficulty() {
        // difficulty is an index into difficulties and must lie within its bounds, or the array
        // access throws.
        return difficulties[difficulty];
    }

    public void Load(GameConfigData data) {
        difficulty = data.difficulty;
        // A missing custom difficulty is created at runtime so that the saved values have an
        // object to load into.
        if(!customDifficulty) {
            customDifficulty = ScriptableObject.CreateInstance<DifficultySetting>();
        }
        customDifficulty.Load(data.customDifficulty);
        // This is set after Load, so the label is "Custom" whatever the saved data held.
        customDifficulty.description = "Custom";
        showDialog = data.showDialog;
        headBopping = data.headBopping;
        useMetricUnits = data.useMetricUnits;
        doPostFX = data.doPostFX;
        sandboxMode = data.sandboxMode;
        postProcessingSettings = data.postProcessingSettings;
        masterVolume = data.masterVolume;
        bgmVolume = data.bgmVolume;
        sfxVolume = data.sfxVolume;
        mouseSensitivity = data.mouseSensitivity;
        mouseInvertY = data.mouseInvertY;
        showReticle = data.showReticle;
        customControls = data.customControls;
    }

    public GameConfigData ToData() {
        var data = new GameConfigData();
        data.difficulty = difficulty;
        // customDifficulty must already exist here, either from the asset or from an earlier Load,
        // because it is dereferenced.
        data.customDifficulty = customDifficulty.ToData();
        data.showDialog = showDialog;
        data.headBopping = headBopping;
        data.useMetricUnits = useMetricUnits;
        data.doPostFX = doPostFX;
        data.sandboxMode = sandboxMode;
        data.postProcessingSettings = postProcessingSettings;
        data.masterVolume = masterVolume;
        data.bgmVolume = bgmVolume;
        data.sfxVolume = sfxVolume;
        data.mouseSensitivity = mouseSensitivity;
        data.mouseInvertY = mouseInvertY;
        data.showReticle = showReticle;

        var m = CustomInput.GetMapping();
        // With no mapping, customControls keeps its current value and data.customControls stays at
        // its default.
        if(m != null) {
            var toSave = new List<KeyMapping>();
            foreach(var e in m) {
                var current = new KeyMapping(e.Key, e.Value);

                var found = false;
                // Example: the default Jump is bound to Space. A current Jump on Space sets found
                // but adds nothing, a current Jump on J is added, and a name missing from the
                // defaults is added after this loop.
                foreach(var def in defaultControls) {
                    if(def.name == current.name) {
                        found = true;
                        if(def.key != current.key) {
                            toSave.Add(current);
                            break;
                        }
                    }
                }

                if(!found) {
                    toSave.Add(current);
                }
            }
            // Replaces the stored custom controls so that the asset matches what is saved.
            customControls = toSave.ToArray();
            data.customControls = customControls;
        }
        return data;
    }
}
