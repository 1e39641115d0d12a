/*
 * Gives its own Processor reverse recipes: each time a listed processor starts a run, the outputs
 * become inputs that produce the original inputs after standardTime. Only recipe ingredients are
 * accepted here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Interactable))]
[RequireComponent(typeof(Processor))]
public class Reverter : MonoBehaviour {
    public Processor[] processorList;
    private Processor processor;

    private void Start() {
        processor = GetComponent<Processor>();
        processor.allowNonRecipeIngredients = false;
        if (processorList != null) {
            foreach (Processor proc in processorList) {
                proc.onProcessStart.AddListener(AddRecipe);
            }
        }
    }

    public void AddRecipe(Recipe recipe) {
        // Lists are copied, so later changes to the source recipe do not reach the reverse one.
        processor.recipes.Add(new Recipe(new List<IngredientConfig>(recipe.output), processor.standardTime, new List<IngredientConfig>(recipe.input)));
    }
}
