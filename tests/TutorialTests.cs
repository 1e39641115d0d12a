/*
 * Tests the tutorial scene. It first checks that Skip loads Main at once, then replays the
 * tutorial step by step: fetch a sample, distil it, use the faucet, feed the bioreactor and enter
 * its code, heat a flask in the microwave, then fade out and load Main. At each step Expect checks
 * the playing dialog, which of five machines can be used and which of five pointers are shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Checks the dialog playing, which machines can be used and which pointers show (names
    /// separated by spaces).
    /// </summary>
    private static void Expect(string dialog, string usable, string pointers)
    {
        var t = Object.FindObjectOfType<TutorialController>();
        Assert.Equal(dialog, t.dialogController.GetCurrentDialog().name);
        foreach (Interactable i in new[] { t.destillator, t.faucet, t.bioreactor, t.microwave, t.keypad })
        {
            // Padding both the list and the name with spaces makes this a whole-name match, and an
            // empty list matches no machine.
            Assert.True(i.CanBeUsed == (" " + usable + " ").Contains(" " + i.name + " "), i.name + " usable");
        }
        foreach (GameObject p in new[] { t.pointerIngredient, t.pointerDestillator, t.pointerFaucet, t.pointerBioreaktor, t.pointerMicrowave })
        {
            // The first seven characters of each pointer object's name are dropped, and the rest
            // is matched against the list.
            Assert.True(p.activeSelf == (" " + pointers + " ").Contains(" " + p.name.Substring(7) + " "), p.name + " shown");
        }
    }

    [Fact]
    public void PlayRunsTheTutorialStepsInOrderThenMainLoadsAndSkipLoadsMainAtOnce()
    {
        Start();
        Run("click Play", "wait 2");
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Run("click SkipTutorial");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);

        // The pause menu leads back to the title screen, where Play starts the tutorial again from
        // its first step.
        Run("key Escape", "click PauseMenu", "click Play", "wait 2");
        Expect("Tutorial0", "Destillator", "Ingredient");
        Run("goto Water Sample", "hold Mouse1");
        Expect("Tutorial1", "Destillator", "Destillator");
        Run("goto Destillator", "key Mouse0", "release Mouse1");
        Expect("Tutorial2", "Destillator Faucet", "Faucet");
        Run("goto Faucet", "key E");
        // Using the faucet keeps dialog Tutorial2 but makes the faucet unusable again.
        Expect("Tutorial2", "Destillator", "Faucet");
        Run("goto Destillator", "key Mouse0");
        Expect("Tutorial4", "Destillator", "Faucet");
        Run("wait 3.2");
        Expect("Tutorial5", "Bioreactor", "Faucet Bioreactor");

        Run("goto Flask(Clone)", "hold Mouse1", "goto Bioreactor", "key Mouse0", "release Mouse1");
        Expect("Tutorial6", "Bioreactor BioreactorKeypad", "Faucet Bioreactor");
        // The wrong code 72 brings up WrongCode and clears the entered code; the keypad is then
        // used again with 7283, which moves the tutorial on.
        Run("goto BioreactorKeypad", "key Mouse0", "click Key7", "click Key2", "click KeyConfirm");
        Expect("WrongCode", "Bioreactor BioreactorKeypad", "Faucet Bioreactor");
        Assert.Equal(string.Empty, Find<Processor>("Bioreactor").Code);
        Run("key Mouse0", "click Key7", "click Key2", "click Key8", "click Key3", "click KeyConfirm");
        Expect("Tutorial7", "Bioreactor", "Faucet Bioreactor");
        Run("wait 3.2");
        Expect("Tutorial8", "Microwave", "Faucet Bioreactor Microwave");

        Run("goto Flask(Clone)", "hold Mouse1", "goto Microwave", "key Mouse0", "release Mouse1", "key Mouse0");
        Expect("Tutorial9", "Microwave", "Faucet Bioreactor");
        Run("wait 2.2");
        Expect("Tutorial10", string.Empty, "Faucet Bioreactor");
        // After 5.5 s the fade is only partly done and the scene is still Tutorial; one more
        // second loads Main.
        Run("wait 5.5");
        float alpha = Find<CanvasGroup>("Fade").alpha;
        Assert.True(alpha > 0f && alpha < 1f, "fading: " + alpha);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Run("wait 1");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }
}
