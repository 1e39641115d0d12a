/*
 * Drives the sandbox from the menu into play and checks that its panel and number keys tune the
 * Shrinking component live: progress, start and end heights, speed, curve, units, volumes and
 * sensitivity, then the three modes. Each step reads state back from Shrinking, ShrinkingHud, the
 * shared config and the rendered screen text.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SandboxTests : GameTest
{
    [Fact]
    public void SandboxPanelTunesShrinkingLive()
    {
        Start();
        Run("click Settings", "set Sandbox on", "set Metric on", "click Back", "set Tutorial off", "click Play", "wait 8");
        var shrinking = Object.FindObjectOfType<Shrinking>();
        var hud = Object.FindObjectOfType<ShrinkingHud>();
        Assert.True(Object.FindObjectOfType<DialogController>().mute);

        // Number keys set 0-90 % and move the (still closed) panel's scale slider.
        var gc = Object.FindObjectOfType<GameController>();
        var scale = gc.sandboxOverlay.GetComponent<SandboxController>().scaleSlider;
        // Number key n sets (n − 1) × 10 %, with 0 acting as the tenth key, so Alpha5 gives 0.4
        // and Alpha0 gives 0.9.
        Run("key Alpha5");
        Assert.Equal(0.4f, scale.value);
        Assert.InRange(shrinking.GetProgress(), 0.4f, 0.41f);
        Run("key Alpha0");
        Assert.Equal(0.9f, scale.value);

        // In sandbox mode, Escape opens the sandbox overlay in place of the pause overlay.
        Run("key Escape");
        var sc = Find<SandboxController>("SandboxOverlay");
        Assert.Null(GameObject.Find("PauseOverlay"));
        Assert.Equal(sc.sandboxWarningMarkerColor, hud.warningMarker.GetComponent<RawImage>().color);

        Run("set SandboxProgress 0.5", "set SandboxMaxHeight 200", "set SandboxMinHeight 3", "set SandboxSpeed 5", "set SandboxCurve 1");
        Assert.Equal(0.5f, shrinking.GetProgress());
        Assert.Equal(2f, shrinking.GetStartSize());
        Assert.Equal(0.09f / 1.8f, shrinking.minScale, 4);
        // The ruler is re-laid for the new heights: it reads the current size, the warning marker spans the end height.
        Assert.Equal(RulerHelper.ToMetric(shrinking.GetSize() * 100f, true), hud.displayText.text);
        Assert.Equal(9f * hud.startDistance, hud.warningMarker.sizeDelta.y, 3);
        Assert.Equal(5f, shrinking.shrinkRate);
        Assert.Same(Assets.config.shrinkingCurves[1], shrinking.shrinkScale);
        Assert.Same(Assets.curveSprites[1], Find<Image>("SandboxCurveImage").sprite);
        string screen = Screen();
        Assert.Contains("Shrinking Progress: 50 %", screen);
        Assert.Contains("Max Height: 200 cm", screen);
        Assert.Contains("Min Height: 9 cm", screen);
        Assert.Contains("Speed: 5.00% per second", screen);

        // 200 cm is 78.74 inches, so the imperial label reads 6' 6" with the fraction cut.
        Run("click SandboxImperial");
        Assert.False(Assets.config.useMetricUnits);
        Assert.Contains("Max Height: 6' 6\"", Screen());

        Run("set SandboxMusicVolume -20", "set SandboxSfxVolume -30", "set SandboxMouseSensitivity 4");
        Assert.Equal(-20f, Assets.config.bgmVolume);
        Assert.Equal(-30f, Assets.config.sfxVolume);
        Assert.Equal(4f, Assets.config.mouseSensitivity);

        // Normal mode: reaching the minimum size neither loses nor stops.
        Run("set SandboxProgress 0.95", "key Escape", "wait 2");
        Assert.Equal(1f, shrinking.GetProgress());
        Assert.Equal(5f, shrinking.shrinkRate);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(gc.gameOverOverlay.activeSelf);

        // Reverse grows.
        Run("key Escape", "set SandboxMode 1", "key Escape", "wait 1");
        Assert.Equal(-5f, shrinking.shrinkRate);
        Assert.InRange(shrinking.GetProgress(), 0.9f, 0.98f);

        // Loop turns at 0 and at 100 %.
        Run("key Escape", "set SandboxMode 2", "set SandboxProgress 0.05", "key Escape", "wait 2");
        Assert.Equal(5f, shrinking.shrinkRate);
        Run("key Escape", "set SandboxProgress 0.95", "key Escape", "wait 2");
        Assert.Equal(-5f, shrinking.shrinkRate);
        Assert.InRange(shrinking.GetProgress(), 0.9f, 0.99f);
    }
}
