/*
 * Takes in solution ingredients. Each use while carrying a matching, unfilled one fills a slot,
 * shows its colored fluid, plays a sound and destroys the object. Once every slot is filled, the
 * fluids hide, the final mesh shows and onSolutionFound fires. doneStates and fluidMeshes are
 * indexed in step with solutions. doneStates is sized in Start, so solutions must be set by then.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class SolutionProcessor : MonoBehaviour
{
    public UnityEvent onSolutionFound; //if all solutions are correct
    public IngredientConfig[] solutions;
    private bool[] doneStates;
    private Interactable interactable;

    public MeshRenderer[] fluidMeshes;
    public MeshRenderer solutionMesh;

    private AudioSource audioSource;

    private void Awake()
    {
        if (onSolutionFound == null)
            onSolutionFound = new UnityEvent();

        interactable = GetComponent<Interactable>();
        interactable.onFocus.AddListener(OnFocus);
    }

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        GetComponent<Interactable>().onUse.AddListener(OnUse);
        doneStates = new bool[solutions.Length];
        HideFluids();
    }

    /// <summary>
    /// Shows "Put In" when the carried ingredient matches any solution, whether or not its slot is
    /// already filled; otherwise the label is cleared.
    /// </summary>
    public void OnFocus(Interactor sender, Interactable inter) {
        Interactor interactor = FindObjectOfType<Interactor>();
        Interactable interactableCarry = interactor.GetCarrying();
        if (interactableCarry)   {
            Ingredient ingredient = interactableCarry.GetComponent<Ingredient>();
            int sum = 0; foreach(bool s in doneStates) { if (s) sum++; }

            if (ingredient && sum <= solutions.Length)
            {
                bool ok = false;
                foreach(IngredientConfig io in solutions) {
                    if (io == ingredient.GetConfig()) {
                        ok = true;
                        break;
                    }
                }
                if (ok) this.interactable.actionDescriptionLeft = "Put In";
                else this.interactable.actionDescriptionLeft = string.Empty;
                return;
            }
        }
        this.interactable.actionDescriptionLeft = string.Empty;
    }
    
    private void OnUse(Interactor sender, Interactable interactable)
    {
        if (!sender.GetCarrying())
            return;
        
        Ingredient interactableIngredient = sender.GetCarrying().GetComponent<Ingredient>();

        if (!interactableIngredient)
            return;

        int solId = -1;
        
        // Takes the first unfilled slot whose config matches, so repeated configs need one
        // delivery each.
        for (int i = 0; i < solutions.Length; i++)
        {
            if (solutions[i] == interactableIngredient.GetConfig() && !doneStates[i])
            {
                solId = i;
                break;
            }
        }

        if (solId == -1)
            return;

        doneStates[solId] = true;


        MeshRenderer fluidMesh = fluidMeshes[solId];
        fluidMesh.gameObject.SetActive(true);
        fluidMesh.material.color = solutions[solId].color;
        fluidMesh.material.SetColor("_EmissionColor", solutions[solId].color);
        audioSource.Play();
        // The object is dropped before it is destroyed, and ReFocus then refreshes the interaction
        // state.
        sender.Drop();

        Destroy(interactableIngredient.gameObject);

        sender.ReFocus();

        CheckSolutions();
    }

    private void CheckSolutions()
    {
        // Stops at the first unfilled slot.
        foreach (bool val in doneStates)
        {
            if (!val)
                return;
        }

        //All solutions are done (and therefore are shown)

        HideFluids();

        solutionMesh.gameObject.SetActive(true);

        onSolutionFound.Invoke();
    }

    private void HideFluids()
    {
        solutionMesh.gameObject.SetActive(false);
        foreach (var meshRenderer in fluidMeshes)
        {
            meshRenderer.gameObject.SetActive(false);
        }
    }
}
