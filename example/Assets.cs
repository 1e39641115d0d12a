/*
 * Builds the game's configuration and shared assets in memory, in one call to Create, and keeps
 * them in static fields for the rest of the program to read. Create first makes the GameConfig
 * through Kit.Asset and then fills its arrays through four small private factories, each of which
 * returns a new object with its arguments copied into fields. The order matters: config must exist
 * before its fields are set, and the difficulties array must be filled before customDifficulty
 * takes its fourth entry.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;

/// <summary>
/// The project's assets, made once per start as Unity loads them: the GameConfig with its
/// difficulties, shrinking curves, post-processing presets, movement axes and default keys, the
/// audio mixer, the post-processing profile and the professor of the dialogs (as the lab and the
/// tutorial show him).
/// </summary>
public static class Assets
{
    /// <summary>
    /// These fields are null until Create runs and are set only there.
    /// </summary>
    public static GameConfig config;
    public static AudioMixer mixer;
    /// <summary>
    /// Four sprites, one for each shrinking curve, in the same order as config.shrinkingCurves.
    /// </summary>
    public static Sprite[] curveSprites;
    public static PostProcessingProfile postProcessingProfile;
    public static DialogActor professor;
    public static DialogActor tutorialProfessor;

    public static void Create()
    {
        config = Kit.Asset<GameConfig>("GameConfig");
        mixer = new AudioMixer { name = "Mixer" };
        postProcessingProfile = Kit.Asset<PostProcessingProfile>("PostProcessingProfile");
        // In the lab the professor has an animated avatar and a varying voice; in the tutorial neither.
        professor = Professor(new RuntimeAnimatorController { name = "ProfessorAvatar" }, 0.1f);
        // Each Professor call makes a new asset, so the two actors share no state even though both
        // are named "Professor".
        tutorialProfessor = Professor(null, 0f);

        // The arguments are description, game length, starting ingredients, processor speed
        // multiplier, shrink speed, start height and end height. For example, Hard gives 7, 6,
        // 0.8, 1.5, 160 and 8.
        config.difficulties = new[]
        {
            Difficulty("Easy", 3, 4, 1.5f, 0.5f, 180f, 20f),
            Difficulty("Normal", 5, 5, 1f, 1f, 180f, 12f),
            Difficulty("Hard", 7, 6, 0.8f, 1.5f, 160f, 8f),
            Difficulty("Custom", 5, 5, 1f, 1f, 180f, 12f)
        };
        // This is the same object as the fourth entry, not a copy, so edits to the custom
        // difficulty show up in difficulties[3]. Custom starts with Normal's values, and
        // reordering the array would point this field at another difficulty.
        config.customDifficulty = config.difficulties[3];
        // Index 1 selects Normal as the starting difficulty.
        config.difficulty = 1;

        // Curves run from 1 (full size) at progress 0 to 0 (minimum size) at progress 1.
        config.shrinkingCurves = new[]
        {
            new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.6f), new Keyframe(1f, 0f)),
            AnimationCurve.Linear(0f, 1f, 1f, 0f),
            new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.25f, 1f), new Keyframe(0.3f, 0.66f), new Keyframe(0.55f, 0.66f), new Keyframe(0.6f, 0.33f), new Keyframe(0.85f, 0.33f), new Keyframe(1f, 0f)),
            new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.3f, 0.5f), new Keyframe(0.5f, 0.7f), new Keyframe(0.8f, 0.2f), new Keyframe(1f, 0f))
        };
        // These must stay in the same order as shrinkingCurves above so that each index pairs a
        // curve with its picture.
        curveSprites = new[] { Kit.Sprite("Standard"), Kit.Sprite("Linear"), Kit.Sprite("Interval"), Kit.Sprite("Wibbly Wobbly") };

        // The arguments are the antialiasing, ambient occlusion and reflection levels, then the
        // bloom, motion blur and depth of field switches. Each tier turns on at least what the
        // tier below it does.
        config.postProcessingPresets = new[]
        {
            Preset("Low", 0, 0, 0, false, false, false),
            Preset("Medium", 1, 1, 0, true, false, false),
            Preset("High", 2, 1, 1, true, true, false),
            Preset("Ultra", 3, 2, 2, true, true, true)
        };

        // The button names must match KeyMapping names in defaultControls: Left/Right and
        // Backward/Forward all appear there.
        config.inputAxises = new[]
        {
            Axis("Horizontal", "Left", "Right"),
            Axis("Vertical", "Backward", "Forward")
        };

        // Sixteen default bindings. A name given here is what the axes above and any lookup by
        // action name must use.
        config.defaultControls = new[]
        {
            new KeyMapping("Forward", KeyCode.W),
            new KeyMapping("Backward", KeyCode.S),
            new KeyMapping("Left", KeyCode.A),
            new KeyMapping("Right", KeyCode.D),
            new KeyMapping("Jump", KeyCode.Space),
            new KeyMapping("Run", KeyCode.LeftShift),
            new KeyMapping("Crouch", KeyCode.LeftControl),
            new KeyMapping("Turn Left", KeyCode.Q),
            new KeyMapping("Turn Right", KeyCode.T),
            new KeyMapping("Look Up", KeyCode.PageUp),
            new KeyMapping("Look Down", KeyCode.PageDown),
            new KeyMapping("Use", KeyCode.Mouse0),
            new KeyMapping("Carry", KeyCode.Mouse1),
            new KeyMapping("Carry Toggle", KeyCode.F),
            new KeyMapping("Combined Use", KeyCode.E),
            new KeyMapping("Rotate Object", KeyCode.R)
        };
        // Starts as an empty array rather than null, so code can iterate the custom bindings
        // before any have been saved.
        config.customControls = new KeyMapping[0];
    }

    /// <summary>
    /// Makes a new DifficultySetting asset named by its description and copies each argument into
    /// the matching field.
    /// </summary>
    private static DifficultySetting Difficulty(string description, int gameLength, int startIngredients, float processorSpeed, float shrinkSpeed, float startHeight, float endHeight)
    {
        DifficultySetting d = Kit.Asset<DifficultySetting>(description);
        d.description = description;
        d.gameLength = gameLength;
        d.startIngredients = startIngredients;
        d.processorSpeedMultiplier = processorSpeed;
        d.shrinkSpeed = shrinkSpeed;
        d.startHeight = startHeight;
        d.endHeight = endHeight;
        return d;
    }

    /// <summary>
    /// Each call gives a fresh actor with the same name, text colour and placeholder voice clip.
    /// Only the animator and the pitch variation differ between calls.
    /// </summary>
    private static DialogActor Professor(RuntimeAnimatorController avatar, float randomPitch)
    {
        DialogActor professor = Kit.Asset<DialogActor>("Professor");
        professor.actorName = "Professor";
        professor.textColor = new Color(0.2f, 0.8f, 1f);
        professor.voice = Kit.Clip("ProfessorVoice");
        professor.controller = avatar;
        professor.randomPitch = randomPitch;
        return professor;
    }

    /// <summary>
    /// Returns a plain PostProcessingPreset object, not an asset, holding the settings under the
    /// given name.
    /// </summary>
    private static PostProcessingPreset Preset(string name, int antialiasing, int ambientOcclusion, int reflections, bool bloom, bool motionBlur, bool depthOfField)
    {
        var settings = new PostProcessingSettings
        {
            antialiasing = antialiasing,
            ambientOcclusion = ambientOcclusion,
            screenSpaceReflection = reflections,
            bloom = bloom,
            motionBlur = motionBlur,
            depthOfField = depthOfField
        };
        return new PostProcessingPreset { name = name, preset = settings };
    }

    /// <summary>
    /// The negative button comes first and the positive second, matching the two calls in Create.
    /// </summary>
    private static CustomInput.Axis Axis(string name, string negative, string positive)
    {
        return new CustomInput.Axis { name = name, negativeButton = negative, positiveButton = positive, joystickAxis = string.Empty };
    }
}
