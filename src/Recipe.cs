/*
 * Holds one processor recipe: the input list, a timer, an optional code, the output list and the
 * processor that owns it. Each shorter constructor feeds the full one, with a timer of 0, a null
 * code and a single output wrapped into a one-item list. ToString and ToHintString build readable
 * lines from these parts.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class Recipe {
    public List<IngredientConfig> input;
    public float timer;
    public string code;
    public List<IngredientConfig> output;
    public Processor assignedProcessor = null;

    public Recipe(List<IngredientConfig> input, IngredientConfig output) : this(input, 0f, null, output) { }
    public Recipe(List<IngredientConfig> input, List<IngredientConfig> output) : this(input, 0f, null, output) { }
    public Recipe(List<IngredientConfig> input, float timer, List<IngredientConfig> output) : this(input, timer, null, output) { }
    public Recipe(List<IngredientConfig> input, float timer, IngredientConfig output) : this(input, timer, null, output) { }
    public Recipe(List<IngredientConfig> input, string code, IngredientConfig output) : this(input, 0f, code, output) { }

    public Recipe(List<IngredientConfig> input, float timer, string code, IngredientConfig output) : this(input, timer, code, new List<IngredientConfig> { output }) { }

    public Recipe(List<IngredientConfig> input, float timer, string code, List<IngredientConfig> output) {
        this.input = input;
        this.timer = timer;
        this.code = code;
        this.output = output;
    }

    public override string ToString() {
        string str = string.Empty;
        if (this.input != null && this.input.Count > 0) {
            // Each part ends with " + ", and the trailing separator is cut off below, so inputs
            // [A, B], timer 3 and code "42" with output [C] give "A + B + 3s + 42 --> C".
            str += getInfoConfigList(input) + " + ";
        }
        if (this.timer > 0f) {
            str += this.timer + "s + ";
        }
        if (!string.IsNullOrEmpty(this.code)) {
            str += this.code + " + ";
        }

        if (str != string.Empty) {
            str = str.Substring(0, str.Length - 3);
        }
        if (this.output != null && this.output.Count > 0) {
            str += " --> " + getInfoConfigList(output);
        }
        return str;
    }

    public string ToHintString(bool smaller) {
        if (!assignedProcessor) {
            return "ERROR: Processor not assigned";
        }

        string str = string.Empty;
        if (this.input != null && this.input.Count > 0) {
            str += getInfoConfigList(input);
        }
        // A single ingredient with no code is shown together with the station's description, or
        // its object name, so the hint says where to use it.
        if (input.Count == 1 && string.IsNullOrEmpty(code)) {
            Interactable interactable = this.assignedProcessor.gameObject.GetComponent<Interactable>();
            str += " + " + (string.IsNullOrEmpty(interactable.description) ? interactable.gameObject.name : interactable.description);
        }
        // The small form puts the code and the result on a second line.
        if (smaller) {
            str += "\n";
        }
        if (!string.IsNullOrEmpty(code)) {
            str += " + [" + this.code + "]";
        }

        str += " = " + getInfoConfigList(output);
        return str;
    }

    /// <summary>
    /// Joins ingredient names with " + ", giving an empty string for an empty list.
    /// </summary>
    public static string getInfoConfigList(List<IngredientConfig> list) {
        string str = string.Empty;
        foreach (IngredientConfig ic in list) {
            str += ic.ingredientName + " + ";
        }
        if (str == string.Empty) {
            return string.Empty;
        }
        return str.Substring(0, str.Length - 3);
    }
}
