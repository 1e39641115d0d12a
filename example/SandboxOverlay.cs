using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Main scene's sandbox panel with its SandboxController.
/// </summary>
public static class SandboxOverlay
{
    public static void Build()
    {
        var gc = Object.FindObjectOfType<GameController>();
        var cc = Object.FindObjectOfType<ConfigController>();
        var hud = Object.FindObjectOfType<ShrinkingHud>();

        // Sits beside the pause overlay; GameController.Awake hides it and Escape opens it in sandbox mode.
        GameObject overlay = Kit.Obj("SandboxOverlay", gc.pauseOverlay.transform.parent, typeof(RectTransform), typeof(SandboxController));
        Transform t = overlay.transform;
        gc.sandboxOverlay = overlay;

        var sc = overlay.GetComponent<SandboxController>();
        sc.config = Assets.config;
        // Its own listeners are added by SandboxController.Start, so the sliders stay unwired here.
        sc.scaleSlider = Kit.Slider("SandboxProgress", t, 0f, 1f, 0f, false, null);
        sc.maxHeightSlider = Kit.Slider("SandboxMaxHeight", t, 20f, 230f, 180f, true, null);
        // Centimetres; Start turns the range into square roots.
        sc.minHeightSlider = Kit.Slider("SandboxMinHeight", t, 1f, 100f, 12f, false, null);
        sc.shrinkSpeedSlider = Kit.Slider("SandboxSpeed", t, 0f, 10f, 1f, false, null);
        sc.scaleSliderLabel = Label(sc.scaleSlider);
        sc.maxHeightSliderLabel = Label(sc.maxHeightSlider);
        sc.minHeightSliderLabel = Label(sc.minHeightSlider);
        sc.shrinkSpeedSliderLabel = Label(sc.shrinkSpeedSlider);

        var units = Kit.Obj("SandboxUnits", t, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        sc.metricToggle = Kit.Toggle("SandboxMetric", units.transform, "Metric", true, null);
        // Turning metric on turns imperial off through the group, which reaches UseImperialUnits(false).
        sc.imperialToggle = Kit.Toggle("SandboxImperial", units.transform, "Imperial", false, cc.UseImperialUnits);
        sc.metricToggle.group = units;
        sc.imperialToggle.group = units;

        // Start sets these from the config and joins them to ConfigController.
        sc.bgmVolumeSlider = Kit.Slider("SandboxMusicVolume", t, -80f, 0f, 0f, false, null, "Music Volume");
        sc.sfxVolumeSlider = Kit.Slider("SandboxSfxVolume", t, -80f, 0f, 0f, false, null, "Sound Volume");
        sc.mouseSensitivitySlider = Kit.Slider("SandboxMouseSensitivity", t, 0.1f, 10f, 2f, false, null, "Mouse Sensitivity");

        sc.warningMarker = hud.warningMarker.GetComponent<RawImage>();
        sc.sandboxWarningMarkerColor = new Color(0.2f, 0.6f, 1f, 0.5f);

        sc.curveSprites = Assets.curveSprites;
        sc.curveImage = Kit.Image("SandboxCurveImage", t);
        var curveNames = new string[Assets.curveSprites.Length];
        for (int i = 0; i < curveNames.Length; i++) curveNames[i] = Assets.curveSprites[i].name;
        sc.curveDropdown = Kit.Dropdown("SandboxCurve", t, null, curveNames);
        sc.modeDropdown = Kit.Dropdown("SandboxMode", t, null, "Normal", "Reverse", "Loop");

        Kit.Button("SandboxContinue", t, "Continue", gc.TogglePauseOverlay);
        Kit.Button("SandboxMenu", t, "Menu", gc.ReturnToMenue);
    }

    private static TextMeshProUGUI Label(Slider slider)
    {
        return slider.GetComponentInChildren<TextMeshProUGUI>();
    }
}
