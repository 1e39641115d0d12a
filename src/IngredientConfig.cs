/*
 * Ingredient definition asset holding a display name, a color and a random flag. GetRandom builds
 * unsaved runtime instances for unnamed ingredients.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Ingredient Config")]
public class IngredientConfig : ScriptableObject {

    public string ingredientName;
    public bool isRandom;
    public Color color = Color.white;

    public static List<IngredientConfig> GetRandom(int amount)
    {
        // Generate a random color and label
        List<IngredientConfig> configs = new List<IngredientConfig>();
        for(int i = 0; i < amount; i++)
        {
            IngredientConfig config = CreateInstance<IngredientConfig>();
            config.ingredientName = "??????";
            // Hue spans the full range, while saturation and value stay between 0.5 and 1, so no
            // generated color is dull or dark.
            config.color = Random.ColorHSV(0, 1, .5f, 1, .5f, 1);
            config.isRandom = true;

            configs.Add(config);
        }

        return configs;
    }

    public bool IsRandom()
    {
        return isRandom;
    }
}
