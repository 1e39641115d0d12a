using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the focus label, mouse hints, carried item and the ingredient and recipe counters, driven
/// by Interactor events.
/// </summary>
public class HudController : MonoBehaviour
{

    //----------ASSIGN VIA INSPECTOR-------------

    public RectTransform focusWidget;
    public Image reticleIcon;
    public Image mouseIcon;
    public Image lmbIcon;
    public Image rmbIcon;
    public Text focusText;
    public Text interactionTextLeft;
    public Text interactionTextRight;
    public Text carryText;

    public HudCounter ingredientsCounter;
    public HudCounter recipesCounter;
    public float counterShowDuration = 3f;
    public TextMeshProUGUI ingredientsPauseCounter;
    public TextMeshProUGUI recipesPauseCounter;

    // Holds the current focus target and its rect
    private Interactable focusTarget;
    private Transform carryTarget;

    private Camera cam;

    // Use this for initialization
    void Start()
    {
        cam = Camera.main;

        //add listener to Interactor: if player picks up Interactable --> HUD is updated
        Interactor interactor = FindObjectOfType<Interactor>();
        interactor.onFocusChange.AddListener(OnFocusChange);
        interactor.onCarryChange.AddListener(OnCarryChange);

        //deactivate/aktivate symbols and hides at game start
        carryText.gameObject.SetActive(false);
        mouseIcon.gameObject.SetActive(false);
        focusWidget.gameObject.SetActive(false);
        lmbIcon.gameObject.SetActive(false);
        rmbIcon.gameObject.SetActive(false);
        reticleIcon.gameObject.SetActive(false);

        //counters hide at game start
        recipesCounter.Hide(false);
        ingredientsCounter.Hide(false);
    }

    void LateUpdate()
    {
        // Runs in LateUpdate so the widget follows the focus point after the camera has moved this
        // frame.
        if (focusWidget && focusTarget)
        {
            focusWidget.position = cam.WorldToScreenPoint(focusTarget.GetFocusPoint());
            
        }

        
    }

    //---------METHODS FOR UPDATING HUD-------------------------
    public void OnCarryChange(Interactor interactor, Interactable interactable)
    {
        carryText.gameObject.SetActive(interactable != null);
        
        if(interactable)
        {
            carryText.text = interactable.description;

        }
        else
        {
            carryText.text = string.Empty;
        }
    }


    // Updates the HUD based on current focused interactable (and the input mode) if there is one
    public void OnFocusChange(Interactor interactor, Interactable interactable)
    {
        // turn on focus widget if there is an interactable
        focusWidget.gameObject.SetActive(interactable != null);

        //what's the focus?
        focusTarget = interactable ? interactable : null;

        if (interactable)
        {
            //focusTarget is interactable
            focusText.text = interactable.description; //gets description from interactable

            // "Hold" is the fallback right-click label for carry or right interaction when the
            // interactable gives no text.
            string actionTextRight = string.IsNullOrEmpty(interactable.actionDescriptionRight)
                ? "Hold"
                : interactable.actionDescriptionRight;

            //Which method should be called at button click?
            interactionTextLeft.text = interactor.CanUse(interactable) 
                                        ? interactable.actionDescriptionLeft 
                                        : string.Empty;
            interactionTextRight.text = interactor.CanCarry(interactable) || interactor.CanInteractRight(interactable)
                                        ? actionTextRight //dieser wird angezeigt wenn Method available
                                        : string.Empty;
        }
        else
        {
            //no focusTarget
            focusText.text = string.Empty;

            interactionTextLeft.text = string.Empty;
            interactionTextRight.text = string.Empty;

        }

        // look at which Buttons are possible to activate at focused Interactable (i.e. are they empty?)
        bool hasLeftAction = !string.IsNullOrEmpty(interactionTextLeft.text);
        bool hasRightAction = !string.IsNullOrEmpty(interactionTextRight.text);

        // The reticle and the mouse icon are never shown together.
        reticleIcon.gameObject.SetActive(!hasLeftAction && !hasRightAction);
        mouseIcon.gameObject.SetActive(hasLeftAction || hasRightAction);
        lmbIcon.gameObject.SetActive(hasLeftAction);
        rmbIcon.gameObject.SetActive(hasRightAction);
    }

    /// <summary>
    /// Increases the HUD count of found recipes.
    /// </summary>
    /// <param name="current">Current count.</param>
    /// <param name="max">Maximum count.</param>
    public void IncreaseFoundRecipes(int current, int max)
    {
        Debug.Log("IncreaseFoundRecipes");
        // Only one counter is shown at a time; showing recipes hides the ingredient counter.
        ingredientsCounter.Hide(true);
        recipesCounter.SetCount(current, max);

        // A count of 0 updates the counter without showing it, but the pause-menu text is always
        // updated.
        if (current > 0)
        {
            recipesCounter.Show(counterShowDuration);
        }

        recipesPauseCounter.text = current + "/" + max;
    }

    /// <summary>
    /// Increases the HUD count of gathered ingredients.
    /// </summary>
    /// <param name="current">Current count.</param>
    /// <param name="max">Maximum count.</param>
    public void IncreaseFoundIngredients(int current, int max)
    {
        Debug.Log("IncreaseFoundIngredients");
        recipesCounter.Hide(true);
        ingredientsCounter.SetCount(current, max);

        if (current > 0)
        {
            ingredientsCounter.Show(counterShowDuration);
        }

        ingredientsPauseCounter.text = current + "/" + max;
    }
}
