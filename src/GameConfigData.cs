/*
 * Serializable settings saved as JSON by DataManager. They cover the difficulty choice with an
 * optional custom profile, post-processing, display toggles, key bindings, audio volumes and mouse
 * sensitivity.
 */
using System;
using UnityEngine;

[Serializable]
public class KeyMapping {
    public string name;
    public KeyCode key;

    /// <summary>
    /// Pairs a binding name with a Unity KeyCode.
    /// </summary>
    public KeyMapping(string name, KeyCode key) {
        this.name = name;
        this.key = key;
    }
}


[System.Serializable]
public class GameConfigData {
    // Display Settings
    public DifficultySettingData customDifficulty; // the reference may be null, if the difficulty is set to something else
    public int difficulty = 0;

    public PostProcessingSettings postProcessingSettings;
    public bool sandboxMode = false;
    public bool mouseInvertY = false;
    public bool showReticle = false;
    public bool showDialog = true;
    public bool headBopping = true;
    public bool useMetricUnits = true;
    public bool doPostFX = true;
    public KeyMapping[] customControls;

    // Audio Settings
    public float masterVolume = 1f;
    public float bgmVolume = 1f;
    public float sfxVolume = 1f;

    // Controls
    public float mouseSensitivity = 2f;
}
