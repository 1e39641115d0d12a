using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Main scene from the start command: title, Play with the tutorial off, then the level.
/// </summary>
public class MainSceneTests : GameTest
{
    private ScienceController science;

    /// <summary>
    /// The start command (unless the title is up), the settings as the menu would set them (metric,
    /// a difficulty, the custom shrink speed), then Play with the tutorial off.
    /// </summary>
    private void Play(int difficulty, float customShrinkSpeed = 1f)
    {
        if (Host.activeSceneIndex != 0) Start();
        Assets.config.useMetricUnits = true;
        Assets.config.difficulty = difficulty;
        Assets.config.customDifficulty.shrinkSpeed = customShrinkSpeed;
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
        GameObject go = Object.Instantiate(science.substancePrefabs[0]);
        go.GetComponent<Ingredient>().SetConfig(config);
        return Place(go, machine);
    }

    private string Place(GameObject item, string machine)
    {
        item.transform.position = GameObject.Find(machine).transform.position + new Vector3(-0.4f + 0.2f * (spawned % 5), 0f, -1.2f);
        item.name = "Item" + spawned++;
        return item.name;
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
        Assert.Equal(code, Find<Text>("KeypadDisplay").text);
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

        // The lab's board holds three recipes, so on Easy no note spawns.
        var hints = Host.SceneObjects().Where(g => g.name == "hint_text").Select(g => g.GetComponent<Text>().text);
        Assert.Equal(recipes.Select(r => r.ToHintString(false)).OrderBy(s => s), hints.OrderBy(s => s));
        Assert.Null(GameObject.Find("Note(Clone)"));

        // Counters start at 0 and stay hidden; the pause menu shows them.
        Assert.Null(GameObject.Find("IngredientsCounter"));
        Assert.Null(GameObject.Find("RecipesCounter"));
        Run("key Escape");
        Assert.Contains("IngredientsPauseCount: 0/" + start.Count, Screen());
        Assert.Contains("RecipesPauseCount: 0/0", Screen());

        // A machine that fits no recipe, listed after ones that do, leaves them their recipes.
        ScienceController second = Object.Instantiate(science);
        second.processors = science.processors.Concat(new[] { Find<Processor>("WaterDispenser") }).ToArray();
        Run("wait 0.1");
        Assert.Equal(2 * easy.gameLength, science.processors.Sum(p => p.recipes.Count));
    }

    /// <summary>Moves the mouse sideways for one frame and returns how far the view turned.</summary>
    private float Turn(float mouse)
    {
        Transform player = GameObject.Find("Player").transform;
        float yaw = player.eulerAngles.y;
        Run("mouse " + mouse + " 0");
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
    }

    [Fact]
    public void FocusCarryRotateDropAndCounters()
    {
        Play(1);
        var interactor = Object.FindObjectOfType<Interactor>();
        Ingredient sample = Loose()[0];
        sample.name = "Sample";
        string name = sample.GetConfig().ingredientName;

        // Looking at it focuses it: label, right action "Hold" with its mouse icon.
        Run("goto Sample", "wait 0.1");
        Assert.Contains("FocusText: " + name, Screen());
        Assert.Equal("Hold", Find<Text>("ActionRight").text);
        Assert.Equal(string.Empty, Find<Text>("ActionLeft").text);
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
        // On Normal two notes hold the recipes the board can't.
        GameObject[] notes = Host.SceneObjects().Where(g => g.name == "Note(Clone)").ToArray();
        Assert.Equal(2, notes.Length);
        notes[0].name = "Hint";
        Run("goto Hint", "wait 0.1", "hold Mouse1");
        Assert.Equal("Note", interactor.GetCarrying().description);
        Assert.Contains("RecipesCounterNumber: 1/2", Screen());
        Run("wait 1.2");
        Assert.Null(GameObject.Find("IngredientsCounter"));
    }

    [Fact]
    public void CountersFadeOnUnscaledTimeAndHideOnceFadedOut()
    {
        Play(0);
        HudCounter counter = Object.FindObjectOfType<HudController>().ingredientsCounter;
        var group = counter.GetComponent<CanvasGroup>();

        // With time stopped the fade still runs, at fadeSpeed (1) per unscaled second.
        Time.timeScale = 0f;
        counter.Show(1f);
        Run("wait 0.5");
        Assert.InRange(group.alpha, 0.45f, 0.55f);
        Run("wait 1");
        Assert.Equal(1f, group.alpha, 3);

        // The wait between fading in and out is game time; then it fades out and hides.
        Time.timeScale = 1f;
        Run("wait 0.9");
        Assert.Equal(1f, group.alpha, 3);
        Run("wait 1.2");
        Assert.False(counter.gameObject.activeSelf);
        Assert.Equal(0f, group.alpha);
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
        Assert.Equal(string.Join("\n", recipe.input.Select(i => i.ingredientName)), Find<TextMeshProUGUI>(p.name + "Ingredients").text);

        // The right code starts the recipe's timer; its output comes out when it ends.
        Activate(p, recipe.code);
        Run("wait 0.5");
        Assert.InRange(Find<Image>(p.name + "TimerFill").fillAmount, 0.01f, 0.99f);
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

        // A recipe that needs one input twice doesn't take it once with another.
        Processor heater = Find<Processor>("Heater");
        IngredientConfig twice = science.solutions[0], salt = science.distributables[1];
        heater.AssignRecipe(new Recipe(new List<IngredientConfig> { twice, twice }, 1f, "11", salt));
        PutIn(Spawn(twice, "Heater"), "Heater");
        PutIn(Spawn(science.distributables[2], "Heater"), "Heater");
        Activate(heater, "11");
        Run("wait " + (heater.standardTime / 2f + 0.1f));
        Assert.DoesNotContain(Loose(), i => i.GetConfig() == salt);
        Assert.Equal(2, Loose().Count(i => i.GetConfig().ingredientName == "??????"));

        // "Take" gets the last ingredient back out.
        IngredientConfig back = science.distributables[0];
        PutIn(Spawn(back, "Destillator"), "Destillator");
        Run("goto Destillator", "wait 0.1");
        Assert.Equal("Take " + back.ingredientName + " (Hold)", Find<Text>("ActionRight").text);
        Run("hold Mouse1");
        Assert.Equal(back, Object.FindObjectOfType<Interactor>().GetCarrying().GetComponent<Ingredient>().GetConfig());
        Assert.Equal(string.Empty, Find<TextMeshProUGUI>("DestillatorIngredients").text);
    }

    [Fact]
    public void ReverterLearnsProcessesAndTurnsOutputsBack()
    {
        Play(0);
        var outputs = Recipes().Select(r => r.output[0]).ToList();
        Recipe recipe = Recipes().First(r => !r.input.Intersect(outputs).Any());
        Processor p = recipe.assignedProcessor;
        Processor reverter = Find<Processor>("Reverter");
        foreach (IngredientConfig input in recipe.input) PutIn(Spawn(input, p.name), p.name);
        Activate(p, recipe.code);

        // Starting the process taught the reverter its reverse.
        Recipe reverse = Assert.Single(reverter.recipes);
        Assert.Equal(recipe.output, reverse.input);
        Assert.Equal(recipe.input, reverse.output);
        Run("wait " + (recipe.timer + 0.1f));

        // The product goes into the reverter and its inputs come back out.
        Ingredient product = Loose().Single(i => i.GetConfig() == recipe.output[0]);
        PutIn(Place(product.gameObject, "Reverter"), "Reverter");
        Activate(reverter, string.Empty);
        Run("wait " + (reverse.timer + 0.1f));
        var back = Loose().Where(i => Vector3.Distance(i.transform.position, reverter.spawnPoint.position) < 0.01f);
        Assert.Equal(recipe.input.OrderBy(c => c.name), back.Select(i => i.GetConfig()).OrderBy(c => c.name));
    }

    /// <summary>
    /// Plays the level as a player reading the hints would, with commands only: each recipe whose
    /// inputs are at hand (distributables come from their dispensers), then every solution into the
    /// solution processor.
    /// </summary>
    private void PlayToTheEnd()
    {
        var todo = Recipes();
        while (todo.Count > 0)
        {
            Recipe r = todo.First(x => x.input.All(i => science.distributables.Contains(i) || Loose().Any(l => l.GetConfig() == i)));
            foreach (IngredientConfig input in r.input)
            {
                if (science.distributables.Contains(input)) Run("goto " + input.ingredientName + "Dispenser", "wait 0.1", "key Mouse0", "wait 1.2");
                PutIn(input.ingredientName, r.assignedProcessor.name);
            }
            Activate(r.assignedProcessor, r.code);
            Run("wait " + (r.timer + 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture));
            todo.Remove(r);
        }
        foreach (IngredientConfig solution in science.solutions) PutIn(solution.ingredientName, "SolutionProcessor");
    }

    [Fact]
    public void EverySolutionInWinsAndSavesTheWonPlay()
    {
        Play(0);
        Run("key Escape", "set PauseImperial on", "key Escape");
        PlayToTheEnd();
        Run("wait 0.5");
        Assert.StartsWith("You made it", Find<Text>("DialogText").text);
        Run("click DialogSkip", "wait 0.1", "click DialogSkip", "wait 1.1");

        Assert.NotNull(GameObject.Find("GameWonOverlay"));
        Assert.Equal(0f, Time.timeScale);
        float size = Object.FindObjectOfType<Shrinking>().GetSize() * 100f;
        Assert.Equal(RulerHelper.ToImperial(size, true), Find<TextMeshProUGUI>("FinalSize").text);
        Play play = Assert.Single(new DataService().GetHistory(-1, 10));
        Assert.True(play.Won);
        Assert.Equal(0, play.Difficulty);
        Assert.Equal(size, play.Size, 3);
    }

    /// <summary>Waits for the shrinking to reach the minimum and skips the lose dialog until the game-over overlay shows.</summary>
    private void Lose()
    {
        Run("wait 6.5");
        Assert.StartsWith("Too small", Find<Text>("DialogText").text);
        Run("click DialogSkip", "wait 0.1", "click DialogSkip", "wait 1.1");
        Assert.NotNull(GameObject.Find("GameOverOverlay"));
    }

    [Fact]
    public void ShrinkingToTheMinimumLosesAndTheOverlayButtonsWork()
    {
        Play(3, 1000f);
        Lose();
        Shrinking shrinking = Object.FindObjectOfType<Shrinking>();
        Play play = Assert.Single(new DataService().GetHistory(-1, 10));
        Assert.False(play.Won);
        Assert.Equal(shrinking.GetSize() * 100f, play.Size, 3);

        // Continue: play on without shrinking; Escape brings the overlay back.
        Run("click GameOverContinue");
        Assert.Null(GameObject.Find("GameOverOverlay"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, shrinking.shrinkRate);
        Run("key Escape", "click GameOverStatistics", "set EndStatisticsType 3");
        Assert.Contains("Difficulty: Custom", Screen());
        Assert.Contains("Data: " + RulerHelper.ToMetric(play.Size, true), Screen());

        // Menu saves the config and goes to the title; Restart reloads Main; Tutorial loads the tutorial.
        Run("click EndStatisticsClose", "click GameOverMenu");
        Assert.Equal(0, Host.activeSceneIndex);
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataPath, "config.json")));
        Play(3, 1000f);
        Lose();
        Run("click GameOverRestart");
        Assert.Equal(2, Host.activeSceneIndex);
        Assert.NotEqual(shrinking, Object.FindObjectOfType<Shrinking>());
        Run("wait 2");
        Lose();
        Run("click GameOverTutorial");
        Assert.Equal(1, Host.activeSceneIndex);
    }

    [Fact]
    public void DialogsTypeWrapSkipVoiceAndCommentary()
    {
        Play(0);
        var dialogs = Object.FindObjectOfType<DialogController>();
        var commentary = dialogs.GetComponent<CommentaryController>();
        DialogLine line = Object.FindObjectOfType<GameController>().startDialog.lines[0];
        Text text = dialogs.textElement;

        // Letter by letter; a tag comes whole and is closed while its text is typed.
        for (int i = 0; i < 300 && !text.text.Contains("<b>so"); i++) Run("wait 0.02");
        Assert.EndsWith("<b>so</b>", text.text);
        Assert.Equal(line.actor.textColor, text.color);
        Assert.Contains(line.actor.voice, dialogs.GetComponent<AudioSource>().played);
        Assert.Equal(line.actor.controller, dialogs.avatarAnimator.runtimeAnimatorController);

        // Skip shows the whole line at once, wrapped to the box's width.
        Run("click DialogSkip", "wait 0.1");
        Assert.Equal(line.text, text.text.Replace("\n", " "));
        Assert.All(text.text.Replace("<b>", "").Replace("</b>", "").Split('\n'), l => Assert.True(l.Length * 7 <= 400));
        Assert.Contains("\n", text.text);

        // Skipping a line that waits until skipped shows it whole, then waits for a new skip.
        Dialog waiting = ScriptableObject.CreateInstance<Dialog>();
        waiting.lines = new[] { new DialogLine { text = "Wait for me.", waitBeforeNext = -1f }, new DialogLine { text = "Next." } };
        dialogs.StartDialog(waiting);
        Run("wait 0.1", "click DialogSkip", "wait 1");
        Assert.Equal("Wait for me.", text.text);
        Run("click DialogSkip", "wait 0.5");
        Assert.Equal("Next.", text.text);

        // A carried key solution, then the first process while ingredients are still unfound.
        string solution = Spawn(science.solutions[0], "Destillator");
        Run("goto " + solution, "wait 0.1", "hold Mouse1");
        Assert.Equal(commentary.keyDialogs[0], dialogs.GetCurrentDialog());
        Run("goto Destillator", "wait 0.1", "key Mouse0", "release Mouse1");
        Processor destillator = Find<Processor>("Destillator");
        Activate(destillator, string.Empty);
        Assert.Equal(commentary.firstProcessHint, dialogs.GetCurrentDialog());

        // A random substance that the reverter can turn back; using the reverter stops that dialog.
        Run("wait " + (destillator.standardTime / 2f + 0.1f));
        Run("goto " + Place(Loose().Single(i => i.GetConfig().IsRandom()).gameObject, "Destillator"), "wait 0.1", "hold Mouse1");
        Assert.Equal(commentary.reverterDialog, dialogs.GetCurrentDialog());
        Run("release Mouse1", "goto Reverter", "wait 0.1", "key Mouse0");
        Assert.Null(dialogs.GetCurrentDialog());
        Assert.Null(GameObject.Find("DialogBox"));

        // Each size threshold plays its dialog once.
        Object.FindObjectOfType<Shrinking>().SetProgress(0.5f);
        Assert.Equal("Size120", dialogs.GetCurrentDialog().name);
        Assert.Single(commentary.triggerOnSize);

        // Commentary with no solution processor has no keys to find in what is carried.
        new GameObject("Commentary", typeof(AudioSource), typeof(DialogController), typeof(CommentaryController));
        Run("release Mouse1", "goto " + Place(Loose().First(i => !i.GetConfig().IsRandom()).gameObject, "Reverter"), "wait 0.1", "hold Mouse1");
        Assert.NotNull(Object.FindObjectOfType<Interactor>().GetCarrying());
    }

    [Fact]
    public void RulerMarksSizesMovesFadesInAndRelabels()
    {
        Play(3, 5f);
        var hud = Object.FindObjectOfType<ShrinkingHud>();
        var shrinking = Object.FindObjectOfType<Shrinking>();
        CanvasGroup group = hud.root.GetComponent<CanvasGroup>();
        Assert.Equal(0f, group.alpha);
        Assert.Contains("SizeText: 180.00 cm", Screen());
        Assert.Contains("MarkerLabel: 180 cm", Screen());
        Assert.Equal(12f * hud.startDistance, hud.warningMarker.sizeDelta.y);

        // It fades in after its delay; meanwhile the player shrinks and the markers move.
        Run("wait 8.5");
        Assert.InRange(group.alpha, 0.1f, 0.9f);
        Run("wait 2");
        Assert.Equal(1f, group.alpha, 3);
        float size = shrinking.GetSize() * 100f;
        Assert.InRange(size, 120f, 170f);
        Assert.Equal(size, float.Parse(Find<Text>("SizeText").text.Replace(" cm", ""), System.Globalization.CultureInfo.InvariantCulture), 1);
        Assert.DoesNotContain("MarkerLabel: 180 cm", Screen());
        Assert.Contains("MarkerLabel: " + Mathf.CeilToInt(size / 10f) * 10 + " cm", Screen());
        Assert.Equal(1f / shrinking.GetRelativeScale(), hud.warningMarker.localScale.y, 3);

        // Imperial units relabel the markers in inches and feet.
        Run("key Escape", "set PauseImperial on", "key Escape");
        string screen = Screen();
        Assert.DoesNotContain(" cm", screen.Split('\n').Where(l => l.StartsWith("MarkerLabel") || l.StartsWith("SizeText")).Aggregate("", (a, b) => a + b));
        Assert.Contains("MarkerLabel: " + Mathf.CeilToInt(size / 2.54f / 12f) + "'", screen);
        Assert.Equal(RulerHelper.ToImperial(size, false), Find<Text>("SizeText").text);
    }
}
