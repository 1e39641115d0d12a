/*
 * Plays story dialogs when the Interactor's carried object changes, when the Shrinking component
 * shrinks, and when the process start is reported. Start looks up these collaborators and
 * subscribes to their events. Played flags, a private copy of the solution keys and a shrinking
 * list of size triggers keep reactions from repeating.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommentaryController : MonoBehaviour {
    public Dialog[] keyDialogs;
    public Dialog firstProcessHint;
    public Dialog reverterDialog;
    public List<DialogAtSize> triggerOnSize;

    public SolutionProcessor solutionProcessor;
    public Processor reverterProcessor;
    
    private DialogController dialogController;
    private int foundKeys;
    /// <summary>
    /// Copied in Start, so removing found keys leaves the solution processor's own list untouched.
    /// It stays empty when no solution processor is set.
    /// </summary>
    private List<IngredientConfig> neededKeys = new List<IngredientConfig>();
    private bool playedProcessHint;
    private bool playedReverterDialog;
    private ScienceController scienceController;
    private Shrinking shrinking;

    private void Start() {
        dialogController = GetComponent<DialogController>();
        scienceController = FindObjectOfType<ScienceController>();
        FindObjectOfType<Interactor>().onCarryChange.AddListener(OnCarryChange);

        if (solutionProcessor != null) {
            neededKeys = new List<IngredientConfig>(solutionProcessor.solutions);
        }

        shrinking = FindObjectOfType<Shrinking>();
        shrinking.onShrink.AddListener(OnShrink);
    }

    /// <summary>
    /// Walks backward so RemoveAt does not skip the following entry. With triggers at 0.5 and 0.1
    /// and a size of 0.3, only the 0.5 dialog starts and is removed, and the 0.1 entry waits.
    /// </summary>
    private void OnShrink(float progress, float scale) {
        // Play reaction to small size
        for (int i = triggerOnSize.Count - 1; i >= 0; i--) {
            DialogAtSize dialogAtSize = triggerOnSize[i];
            if (dialogAtSize.size >= shrinking.GetSize()) {
                dialogController.StartDialog(dialogAtSize.dialog);
                triggerOnSize.RemoveAt(i);
            }
        }
    }

    public void OnCarryChange(Interactor sender, Interactable interactable) {
        if (!interactable) {
            return;
        }

        Ingredient ingredient = interactable.GetComponent<Ingredient>();
        if (ingredient) {
            // Play reaction to reverter
            if (!playedReverterDialog && ingredient.GetConfig().IsRandom()) {
                foreach (Recipe reverterRecipe in reverterProcessor.recipes) {
                    foreach (IngredientConfig reverterIngredient in reverterRecipe.input) {
                        // The dialog needs a random ingredient that is an input of some reverter
                        // recipe whose output is not only distributable. Once it has played,
                        // random ingredients fall through to the key check.
                        if (ingredient.GetConfig() == reverterIngredient && !scienceController.OnlyDistributable(reverterRecipe.output)) {
                            playedReverterDialog = true;
                            dialogController.StartDialog(reverterDialog);
                        }
                    }
                }
            }
            else {
                // Play reaction on key discovery
                for (int i = 0; i < neededKeys.Count; i++) {
                    if (neededKeys[i] == ingredient.GetConfig()) {
                        neededKeys.RemoveAt(i);
                        // keyDialogs is indexed by keys found so far, so it needs at least as many
                        // entries as the solutions list. The break removes one match per carry
                        // even if a config is listed twice.
                        dialogController.StartDialog(keyDialogs[foundKeys]);
                        foundKeys++;
                        break;
                    }
                }
            }
        }
    }

    public void OnUseReverter() {
        // Stop reverter dialog when used
        if (playedReverterDialog && dialogController.GetCurrentDialog() == reverterDialog) {
            dialogController.StopDialog();
        }
    }

    public void OnWrongRecipe() {
        if (playedReverterDialog) {
            return;
        }
    }

    public void OnStartProcess() {
        if (!playedProcessHint) {
            playedProcessHint = true;
            // Only the first process start counts, and the hint plays only while a found
            // ingredient or recipe count is below its start count.
            if (scienceController.GetFoundIngredientsCount() < scienceController.GetStartIngredientsCount() || scienceController.GetFoundRecipesCount() < scienceController.GetStartRecipesCount()) {
                dialogController.StartDialog(firstProcessHint);
            }
        }
    }

    [System.Serializable]
    public class DialogAtSize {
        public float size;
        public Dialog dialog;
    }
}
