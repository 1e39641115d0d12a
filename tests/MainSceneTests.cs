using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The Main scene from the start command: title, Play with the tutorial off, then the level.
/// </summary>
public class MainSceneTests : GameTest
{
    private ScienceController science;

    private void Play(int difficulty)
    {
        Host.Reset();
        Host.SetPersistentDataPath(dataPath);
        Assets.Create();
        Host.RegisterScene("Title", TitleScene.Build);
        Host.RegisterScene("Tutorial", TutorialScene.Build);
        Host.RegisterScene("Main", MainScene.Build);
        Assets.config.difficulty = difficulty;
        Host.LoadSceneNow(2);
        Run("wait 2");
        science = Object.FindObjectOfType<ScienceController>();
    }

    private static List<Recipe> Recipes()
    {
        return Object.FindObjectOfType<ScienceController>().processors.SelectMany(p => p.recipes).ToList();
    }

    private static Ingredient[] Loose()
    {
        return Object.FindObjectsOfType<Ingredient>();
    }

    [Fact]
    public void LevelSetupBuildsRecipeTreeSpawnsAndHints()
    {
        Play(0);
        DifficultySetting easy = Assets.config.difficulties[0];
        List<Recipe> recipes = Recipes();
        Assert.Equal(easy.gameLength, recipes.Count);
        foreach (Recipe r in recipes)
        {
            Processor p = r.assignedProcessor;
            Assert.InRange(r.input.Count, p.minFill, p.maxFill);
            Assert.InRange(r.code?.Length ?? 0, p.minCodeLength, p.maxCodeLength);
            Assert.Equal(p.name == "Destillator" ? 6f : p.name == "Mixer" ? 10f : 8f, r.timer * easy.processorSpeedMultiplier, 3);
        }

        // Every input is a start ingredient, a distributable or another recipe's output; the solution comes last.
        var outputs = recipes.Select(r => r.output[0]).ToList();
        var start = recipes.SelectMany(r => r.input).Except(outputs).Except(science.distributables).ToList();
        Assert.Contains(science.solutions[0], outputs);
        Assert.Equal(science.solutions.Length + easy.gameLength / 3, start.Count);
        Assert.Equal(start.OrderBy(c => c.name), Loose().Select(i => i.GetConfig()).OrderBy(c => c.name));

        var hints = Host.SceneObjects().Where(g => g.name == "hint_text").Select(g => g.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(recipes.Select(r => r.ToHintString(false)).OrderBy(s => s), hints.OrderBy(s => s));

        // Counters start at 0 and stay hidden; the pause menu shows them.
        Assert.Null(GameObject.Find("IngredientsCounter"));
        Assert.Null(GameObject.Find("RecipesCounter"));
        Run("key Escape");
        Assert.Contains("IngredientsPauseCount: 0/" + start.Count, Screen());
        Assert.Contains("RecipesPauseCount: 0/" + recipes.Count, Screen());
    }

    /// <summary>Moves the mouse sideways for one frame and returns how far the view turned.</summary>
    private static float Turn(float mouse)
    {
        Transform player = GameObject.Find("Player").transform;
        float yaw = player.eulerAngles.y;
        Host.SetAxis("Mouse X", mouse);
        Host.Frame();
        Host.SetAxis("Mouse X", 0f);
        return Mathf.DeltaAngle(yaw, player.eulerAngles.y);
    }

    [Fact]
    public void WalkLookPauseAndMouseSensitivity()
    {
        Play(0);
        Transform player = GameObject.Find("Player").transform;
        Vector3 before = player.position;
        Run("hold W", "wait 0.5", "release W");
        Assert.True(player.position.z - before.z > 1f);
        Assert.Equal(10f, Turn(5f), 3);

        // Escape pauses: cursor free, time stopped, HUD hidden, pause overlay shown; nothing moves.
        Run("key Escape");
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(0f, Time.timeScale);
        Assert.Null(GameObject.Find("HUD"));
        Assert.NotNull(GameObject.Find("PauseOverlay"));
        before = player.position;
        Run("hold W", "wait 0.5", "release W");
        Assert.Equal(before, player.position);
        Assert.Equal(0f, Turn(5f));

        // A new sensitivity from the pause menu's slider, then Continue resumes.
        Run("set PauseMouseSensitivity 6", "click PauseContinue");
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(GameObject.Find("HUD"));
        Assert.Null(GameObject.Find("PauseOverlay"));
        Assert.Equal(30f, Turn(5f), 3);
        Assert.Equal(6f, Assets.config.mouseSensitivity);
        Run("key Escape", "key Escape");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void FocusCarryRotateDropAndCounters()
    {
        Play(0);
        var interactor = Object.FindObjectOfType<Interactor>();
        Ingredient sample = Loose()[0];
        sample.name = "Sample";
        string name = sample.GetConfig().ingredientName;

        // Looking at it focuses it: label, right action "Hold" with its mouse icon.
        Run("goto Sample");
        System.Console.WriteLine("DBG " + GameObject.Find("Player").transform.position + " cam " + interactor.transform.position + " fwd " + interactor.transform.forward + " sample " + sample.transform.position + " ray " + Physics.Raycast(interactor.transform.position, interactor.transform.forward, out RaycastHit h, 5f, 1) + " " + h.collider?.name + " wid " + GameObject.Find("FocusWidget"));
        Assert.Contains("FocusText: " + name, Screen());
        Assert.Equal("Hold", Find<UnityEngine.UI.Text>("ActionRight").text);
        Assert.Equal(string.Empty, Find<UnityEngine.UI.Text>("ActionLeft").text);
        Assert.NotNull(GameObject.Find("RmbIcon"));
        Assert.Null(GameObject.Find("LmbIcon"));
        Assert.Null(GameObject.Find("Reticle"));

        // The carry key picks it up; it follows the interaction target and raises the counter.
        Run("hold Mouse1", "hold W", "wait 0.3", "release W", "wait 0.5");
        Assert.Equal(sample.GetComponent<Interactable>(), interactor.GetCarrying());
        Assert.Contains("CarryText: " + name, Screen());
        Assert.Contains("IngredientsCounterNumber: 1/", Screen());
        Assert.True(Vector3.Distance(sample.transform.position, interactor.interactionTarget.position) < 0.1f);

        // Rotate Object turns the carried object instead of the view.
        Transform player = GameObject.Find("Player").transform;
        Quaternion rotation = sample.transform.rotation;
        Run("hold R");
        Assert.Equal(0f, Turn(5f));
        Run("wait 0.5", "release R");
        Assert.True(Quaternion.Angle(rotation, sample.transform.rotation) > 5f);

        // Releasing drops it; a second pick-up doesn't count again; a hint raises the recipe counter.
        Run("release Mouse1");
        Assert.Null(interactor.GetCarrying());
        Assert.Null(GameObject.Find("CarryText"));
        Run("goto Sample", "hold Mouse1", "release Mouse1");
        Assert.Contains("IngredientsCounterNumber: 1/", Screen());
        GameObject.Find("Note(Clone)").name = "Hint";
        Run("goto Hint", "hold Mouse1");
        Assert.Equal("Note", interactor.GetCarrying().description);
        Assert.Contains("RecipesCounterNumber: 1/" + science.GetStartRecipesCount(), Screen());
        Assert.Null(GameObject.Find("IngredientsCounter"));
    }
}
