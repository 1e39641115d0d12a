/*
 * Checks four separate rules: the helpers' centimetre, inch and time labels, how a Processor cuts,
 * validates and matches codes, which key bindings GameConfig.ToData keeps, and how startup copes
 * with a config file that fails to parse. Only the last test starts the game.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: unit labels, processor codes, which key bindings are saved, and a
/// config file that can't be read.
/// </summary>
public class RulesTests : GameTest
{
    [Fact]
    public void UnitAndTimeLabels()
    {
        // 12.345 rounds to whole centimetres, and passing true keeps two decimals.
        Assert.Equal("12 cm", RulerHelper.ToMetric(12.345f));
        Assert.Equal("12.35 cm", RulerHelper.ToMetric(12.345f, true));
        // 77.47 cm is 30.5 inches: 2 feet and 6 whole inches.
        Assert.Equal("2' 6\"", RulerHelper.ToImperial(77.47f));
        // 20 cm is 7.87 inches, yet the label reads 7, so whole inches are cut, not rounded.
        Assert.Equal("7\"", RulerHelper.ToImperial(20f));
        // One inch or less keeps two decimals.
        Assert.Equal("0.79\"", RulerHelper.ToImperial(2f));
        // 75.456 s reads as 1 minute, 15 seconds and 46 hundredths, while 59.996 s rounds its
        // hundredths to 100, which carries into a full minute.
        Assert.Equal("01:15:46", TimeHelper.ToString(75.456f));
        Assert.Equal("01:00:00", TimeHelper.ToString(59.996f));
    }

    [Fact]
    public void CodesAreCutToTheMaximumAndMatchedAgainstRecipes()
    {
        var processor = new GameObject("Processor", typeof(Processor)).GetComponent<Processor>();
        processor.minCodeLength = 2;
        processor.maxCodeLength = 4;
        string heard = null;
        processor.onCodeChanged.AddListener(code => heard = code);

        // The code is cut to maxCodeLength, and the listener hears the cut value.
        processor.Code = "12345";
        Assert.Equal("1234", processor.Code);
        Assert.Equal("1234", heard);
        Assert.True(processor.HasValidCode());
        processor.Code = "1";
        Assert.False(processor.HasValidCode());

        var recipe = new Recipe(new System.Collections.Generic.List<IngredientConfig>(), "12", null);
        processor.Code = "12";
        Assert.True(processor.MatchCode(recipe));
        processor.Code = "13";
        Assert.False(processor.MatchCode(recipe));
        // A recipe with an empty code matches any processor code.
        recipe.code = string.Empty;
        Assert.True(processor.MatchCode(recipe));

        // Without a code length the code is off and always valid.
        processor.maxCodeLength = 0;
        Assert.True(processor.HasValidCode());
    }

    [Fact]
    public void OnlyBindingsThatDifferFromTheDefaultsAreSaved()
    {
        var config = ScriptableObject.CreateInstance<GameConfig>();
        config.customDifficulty = ScriptableObject.CreateInstance<DifficultySetting>();
        config.defaultControls = new[] { new KeyMapping("Use", KeyCode.Mouse0), new KeyMapping("Carry", KeyCode.Mouse1) };
        CustomInput.SetMapping("Use", KeyCode.Mouse0);
        CustomInput.SetMapping("Carry", KeyCode.G);
        CustomInput.SetMapping("Extra", KeyCode.H);

        // The snapshot is taken while Extra is still mapped. Use matches its default and is left
        // out, while Carry differs from its default and is kept.
        KeyMapping[] saved = config.ToData().customControls;
        CustomInput.GetMapping().Remove("Extra");

        Assert.DoesNotContain(saved, m => m.name == "Use");
        Assert.Contains(saved, m => m.name == "Carry" && m.key == KeyCode.G);
        Assert.Contains(saved, m => m.name == "Extra" && m.key == KeyCode.H);
    }

    [Fact]
    public void AnUnreadableConfigFallsBackToTheDefaults()
    {
        // The broken file is written before Start so that startup's own load reads it.
        File.WriteAllText(DataManager.GetConfigPath(), "{ not json");
        Assert.Null(DataManager.GetConfig());

        Start();

        Assert.Contains("Error: The file could not be read:", output.ToString());
        // After logging the error, startup carries on with difficulty 1, which is shown as Normal.
        Assert.Equal(1, DataManager.GetConfig().difficulty);
        Assert.Contains("DifficultyText: Difficulty: Normal", Screen());
    }
}
