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

    /// <summary>The start command, a difficulty as the settings would pick it, then Play with the tutorial off.</summary>
    private void Play(int difficulty)
    {
        Start();
        Assets.config.difficulty = difficulty;
        Run("set Tutorial off", "click Play", "wait 2");
        science = Object.FindObjectOfType<ScienceController>();
    }

    private int spawned;

    /// <summary>
    /// A substance of that config in front of a machine, named for the commands: it stands in for
    /// one found in the lab and carried over.
    /// </summary>
    private string Spawn(IngredientConfig config, string machine)
    {
        Vector3 at = GameObject.Find(machine).transform.position + new Vector3(-0.4f + 0.2f * (spawned % 5), 0f, -1.2f);
        GameObject go = Object.Instantiate(science.substancePrefabs[0], at, Quaternion.identity);
        go.GetComponent<Ingredient>().SetConfig(config);
        go.name = "Item" + spawned++;
        return go.name;
    }

    /// <summary>Picks the item up, walks to the machine and uses it.</summary>
    private void PutIn(string item, string machine)
    {
        Run("goto " + item, "wait 0.1", "hold Mouse1", "goto " + machine, "wait 0.1", "key Mouse0", "release Mouse1");
    }

    /// <summary>Starts the machine: through its keypad when it takes a code, else by using it.</summary>
    private void Activate(Processor p, string code)
    {
        if (p.maxCodeLength <= 0)
        {
            Run("goto " + p.name, "wait 0.1", "key Mouse0");
            return;
        }
        Run("goto " + p.name + "Keypad", "wait 0.1", "key Mouse0");
        foreach (char digit in code) Run("click Key" + digit);
        Assert.Equal(code, Find<UnityEngine.UI.Text>("KeypadDisplay").text);
        Run("click KeyConfirm");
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
        Run("goto Sample", "wait 0.1");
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
        Run("goto Sample", "wait 0.1", "hold Mouse1", "release Mouse1");
        Assert.Contains("IngredientsCounterNumber: 1/", Screen());
        GameObject.Find("Note(Clone)").name = "Hint";
        Run("goto Hint", "wait 0.1", "hold Mouse1");
        Assert.Equal("Note", interactor.GetCarrying().description);
        Assert.Contains("RecipesCounterNumber: 1/" + science.GetStartRecipesCount(), Screen());
        Run("wait 1.2");
        Assert.Null(GameObject.Find("IngredientsCounter"));
    }

    [Fact]
    public void ProcessorsTakeInputsCodesRunTimersAndSpawnOutputs()
    {
        Play(0);
        List<Recipe> recipes = Recipes();
        var outputs = recipes.Select(r => r.output[0]).ToList();
        Recipe recipe = recipes.First(r => !r.input.Intersect(outputs).Any());
        Processor p = recipe.assignedProcessor;

        // Each ingredient put in shows as fluid and in the machine's list.
        foreach (IngredientConfig input in recipe.input) PutIn(Spawn(input, p.name), p.name);
        MeshRenderer fluid = p.GetComponent<ProcessorDisplay>().fluidMeshes[0];
        Assert.True(fluid.gameObject.activeSelf);
        Assert.Equal(recipe.input[0].color, fluid.material.color);
        Assert.Equal(string.Join("\n", recipe.input.Select(i => i.ingredientName)), Find<TMPro.TextMeshProUGUI>(p.name + "Ingredients").text);

        // The right code starts the recipe's timer; its output comes out when it ends.
        Activate(p, recipe.code);
        Run("wait 0.5");
        Assert.InRange(Find<UnityEngine.UI.Image>(p.name + "TimerFill").fillAmount, 0.01f, 0.99f);
        Run("wait " + recipe.timer);
        Assert.Null(GameObject.Find(p.name + "TimerBar"));
        Assert.Contains(Loose(), i => i.GetConfig() == recipe.output[0]);

        // Inputs that match no recipe give one random substance after half the standard time.
        Processor destillator = Find<Processor>("Destillator");
        PutIn(Spawn(science.solutions[0], "Destillator"), "Destillator");
        Activate(destillator, string.Empty);
        Run("wait " + (destillator.standardTime / 2f - 0.2f));
        Assert.DoesNotContain(Loose(), i => i.GetConfig().IsRandom());
        Run("wait 0.3");
        Assert.Single(Loose(), i => i.GetConfig().ingredientName == "??????");

        // "Take" gets the last ingredient back out.
        IngredientConfig back = science.distributables[0];
        PutIn(Spawn(back, "Destillator"), "Destillator");
        Run("goto Destillator", "wait 0.1");
        Assert.Equal("Take " + back.ingredientName + " (Hold)", Find<UnityEngine.UI.Text>("ActionRight").text);
        Run("hold Mouse1");
        Assert.Equal(back, Object.FindObjectOfType<Interactor>().GetCarrying().GetComponent<Ingredient>().GetConfig());
        Assert.Equal(string.Empty, Find<TMPro.TextMeshProUGUI>("DestillatorIngredients").text);
    }
}
