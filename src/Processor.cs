/*
 * Runs a station where held ingredients are put in, optionally unlocked by a typed code, and
 * turned into new ingredient objects after a timed run. OnUse adds the carried ingredient, or
 * calls Process when nothing can be added. Process looks for a recipe whose inputs and code match,
 * and falls back to one random output when none matches. It then starts the Timer coroutine, which
 * reports progress and ends in FinishProcess, where the outputs are spawned and the state is
 * reset. inputList and indexPrefabList are kept in step, one entry per ingredient put in, and the
 * ProcessorDisplay is told of each change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


[RequireComponent(typeof(Interactable))]
[RequireComponent(typeof(ProcessorDisplay))]
public class Processor : MonoBehaviour {
    public List<Recipe> recipes;
    public GameController gameController;
    public GameObject[] substancePrefab;
    public Transform spawnPoint;
    private ProcessorDisplay display;

    public float standardTime = 5f;
    public int minCodeLength;
    public int maxCodeLength;

    public string fillActionName = "Put In";
    public string activateActionName = "Activate";
    public string extractActionName = "Take";

    public bool allowNonRecipeIngredients = true;
    public bool allowExtraction = true;

    public int minFill = 1;
    public int maxFill = 2;

    private List<IngredientConfig> inputList = new List<IngredientConfig>();
    private List<int> indexPrefabList = new List<int>();

    /// <summary>
    /// Prefab slot for spawned outputs, or -1 to pick a random prefab for each output.
    /// </summary>
    private int currentOutputPrefabIndex = -1;

    public AudioClip soundOnFill;
    public AudioClip soundOnActivation;
    public AudioClip soundOnFinish;
    private AudioSource audioSource;

    private List<IngredientConfig> currentOutput = null;

    private string _code;
    /// <summary>
    /// Setting the code cuts it to maxCodeLength and raises onCodeChanged with the stored value:
    /// with a maximum of 4, "12345" is stored and reported as "1234".
    /// </summary>
    public string Code {
        get {
            return this._code;
        }
        set {
            this._code = value;
            if (_code.Length > maxCodeLength) {
                _code = _code.Substring(0, maxCodeLength);
            }
            onCodeChanged.Invoke(_code);
        }
    }
    private Recipe processingRecipe = null;

    private bool isProcessing = false;

    public TickEvent onTimerTick;
    public IngEvent onIngredientsChanged;

    public CodeChangeEvent onCodeChanged;

    private Interactable interactable;

    public ProcessEvent onProcessStart;
    public UnityEvent onProcessFinish;

    private ScienceController scienceController;
    private Interactor interactor;

    private Animator animator;

    // Start is called before the first frame update
    void Start() {
        // Each listed recipe is pointed back at this processor, which ToHintString needs in order
        // to name the station.
        if (recipes.Count > 0) {
            foreach (Recipe rec in recipes) {
                if (rec != null)
                    rec.assignedProcessor = this;
            }
        }

        interactable = GetComponent<Interactable>();
        interactable.onUse.AddListener(OnUse);
        interactable.onFocus.AddListener(OnFocus);

        display = GetComponent<ProcessorDisplay>();
        onTimerTick.AddListener(display.UpdateProcessAnimation);
        onProcessStart.AddListener(display.StartProcessAnimation);
        onProcessFinish.AddListener(display.OnProcessEnd);

        audioSource = GetComponent<AudioSource>();

        interactor = FindObjectOfType<Interactor>();

        animator = GetComponent<Animator>();

        onIngredientsChanged.AddListener(display.UpdateFluids);
    }

    /// <summary>
    /// Awake runs before Start, so every event exists before Start adds listeners and before any
    /// Invoke.
    /// </summary>
    private void Awake() {
        if (onTimerTick == null) {
            onTimerTick = new TickEvent();
        }
        if (onIngredientsChanged == null) {
            onIngredientsChanged = new IngEvent();
        }
        if (onCodeChanged == null) {
            onCodeChanged = new CodeChangeEvent();
        }
        if (onProcessFinish == null) {
            onProcessFinish = new UnityEngine.Events.UnityEvent();
        }
        if (onProcessStart == null) {
            onProcessStart = new ProcessEvent();
        }
    }

    public void Process() {
        // Too few ingredients or a missing code aborts the run and clears the typed code.
        if (inputList.Count < minFill || !HasValidCode()) {
            this.Code = string.Empty;
            return;
        }

        foreach (Recipe recipe in recipes) {
            if ((MatchInput(recipe)) && MatchCode(recipe)) {
                currentOutput = recipe.output;
                Debug.Log(gameObject.name + ": " + recipe.ToString());
                processingRecipe = recipe;
                onProcessStart.Invoke(recipe);
                inputList.Clear();
                this.onIngredientsChanged.Invoke(inputList);
                // Only a single ingredient passes its prefab on to the outputs; with two or more,
                // FinishProcess picks a random prefab for each output.
                currentOutputPrefabIndex = indexPrefabList.Count == 1 ? indexPrefabList[0] : -1;
                display.UpdateDisplayedIngredient(currentOutputPrefabIndex, substancePrefab);
                indexPrefabList.Clear();
                // Started last: a timer of zero or less finishes at once, after this set-up.
                StartCoroutine(Timer(recipe.timer));
                break;
            }
        }

        // After a match, inputList has already been cleared, so this fallback only runs when no
        // recipe matched and ingredients remain.
        if (currentOutput == null || currentOutput.Count > 0) {
            if (inputList.Count > 0) {
                List<IngredientConfig> randomOutput = IngredientConfig.GetRandom(1);
                currentOutput = randomOutput;
                Debug.Log(gameObject.name + ": " + Recipe.getInfoConfigList(inputList) + " --> " + Recipe.getInfoConfigList(randomOutput));
                // Copies are passed because inputList is cleared on the next line, and listeners
                // still see the ingredients that went in.
                onProcessStart.Invoke(new Recipe(new List<IngredientConfig>(inputList), new List<IngredientConfig>(randomOutput)));
                inputList.Clear();
                this.onIngredientsChanged.Invoke(inputList);
                currentOutputPrefabIndex = indexPrefabList.Count == 1 ? indexPrefabList[0] : -1;
                display.UpdateDisplayedIngredient(currentOutputPrefabIndex, substancePrefab);
                indexPrefabList.Clear();
                // A run without a recipe lasts half the standard time, 2.5 seconds with the
                // default of 5.
                this.StartCoroutine(Timer(this.standardTime / 2f));
            }
        }
        this.Code = string.Empty;
    }

    private void FinishProcess() {
        // One object is spawned per output config at spawnPoint, each carrying its config.
        foreach (IngredientConfig ic in currentOutput) {
            GameObject prefab = currentOutputPrefabIndex > -1 ? substancePrefab[currentOutputPrefabIndex] : ScienceController.Rand(substancePrefab);
            GameObject outputObject = Instantiate(prefab, spawnPoint.position, spawnPoint.rotation, null);
            Ingredient ingredient = outputObject.GetComponent<Ingredient>();
            ingredient.SetConfig(ic);
        }

        if (animator) {
            animator.SetBool("IsProcessing", false);
        }
        if (audioSource) {
            audioSource.Stop();
            audioSource.PlayOneShot(soundOnFinish);
        }

        currentOutput = null;

        this.onIngredientsChanged.Invoke(inputList);

        currentOutputPrefabIndex = -1;
        display.UpdateDisplayedIngredient(currentOutputPrefabIndex, substancePrefab);

        processingRecipe = null;
        display.EnableObjects(false);

        // Refocusing updates the prompts now that processing is over.
        interactor.ReFocus();

        onProcessFinish.Invoke();
    }

    void OnUse(Interactor sender, Interactable interactable) {
        if (isProcessing) {
            return;
        }

        Interactable carrying = sender.GetCarrying();
        Ingredient ingredient = (carrying) ? carrying.GetComponent<Ingredient>() : null;

        // Without an ingredient in hand, or once maxFill is reached, using the station tries to
        // start a run instead.
        if (ingredient && inputList.Count < this.maxFill) {
            // When only recipe ingredients are allowed, the contents plus the new one must still
            // fit inside some recipe's inputs.
            if (!allowNonRecipeIngredients && !IsPartOfRecipe(ScienceController.conjunctedList(inputList, ingredient.GetConfig()))) {
                return;
            }
            inputList.Add(ingredient.GetConfig());
            // The carried object's prefab is found by comparing the names of the child
            // MeshFilters. The first match is recorded, and slot 0 is used when none matches, so
            // indexPrefabList gains exactly one entry per ingredient.
            for (int i = 0; i < substancePrefab.Length; i++) {
                string prefabname = substancePrefab[i].GetComponentInChildren<MeshFilter>().name;
                string carryname = carrying.GetComponentInChildren<MeshFilter>().name;
                if (prefabname == carryname) {
                    indexPrefabList.Add(i);
                    break;
                }
                else if (i + 1 == substancePrefab.Length) {
                    indexPrefabList.Add(0);
                }
            }
            onIngredientsChanged.Invoke(inputList);
            display.UpdateDisplayedIngredient(indexPrefabList[indexPrefabList.Count - 1], substancePrefab);
            sender.Drop();

            // The carried object is destroyed because only its config is kept in inputList.
            Destroy(carrying.gameObject);
            if (audioSource) {
                audioSource.PlayOneShot(soundOnFill);
            }
        }
        else {
            this.Process();
        }

        sender.ReFocus();
    }

    public void OnFocus(Interactor sender, Interactable inter) {
        // Reads the carried object from the Interactor found at start, not from sender.
        Interactable carrying = interactor.GetCarrying();

        if (carrying && !isProcessing) {
            interactable.actionDescriptionRight = string.Empty;
            Ingredient ingredient = carrying.GetComponent<Ingredient>();

            // Offering "Put In" returns early, so the activate prompt is never shown while an
            // ingredient can be added.
            if (ingredient && inputList.Count < this.maxFill) {
                if (allowNonRecipeIngredients || IsPartOfRecipe(ScienceController.conjunctedList(inputList, ingredient.GetConfig()))) {
                    interactable.actionDescriptionLeft = fillActionName;
                    return;
                }
            }
        }
        else if (!carrying && inputList != null && inputList.Count > 0 && allowExtraction) {
            interactable.actionDescriptionRight = extractActionName + " " + GetLatestIngredient().ingredientName + " (Hold)";
        }
        else {
            interactable.actionDescriptionRight = string.Empty;
        }

        bool containsEnough = inputList.Count >= minFill;
        // The left prompt offers activation only when a run could start, using the same checks as
        // the start of Process.
        interactable.actionDescriptionLeft = (!isProcessing && containsEnough && HasValidCode()) ? activateActionName : string.Empty;
    }

    public bool HasValidCode() {
        // A maximum length of zero or less turns the code off, so any code passes. Otherwise at
        // least minCodeLength characters are needed: with a minimum of 3, "12" fails and "123"
        // passes.
        bool codeDisabled = maxCodeLength <= 0;
        bool codeIsValid = maxCodeLength > 0 && !string.IsNullOrEmpty(_code) && _code.Length >= minCodeLength;
        return codeDisabled || codeIsValid;
    }

    public bool MatchCode(Recipe recipe) {
        // A recipe without a code matches whatever was typed.
        return string.IsNullOrEmpty(recipe.code) || recipe.code == _code;
    }

    /// <summary>
    /// Every recipe input must be present, and the counts must be equal. Each content counts for one
    /// input only, so the input [A, A] does not match the contents [A, B].
    /// </summary>
    bool MatchInput(Recipe recipe) {
        int matched = 0;
        // Removal works on a copy, so inputList is unchanged. Each recipe input takes away one
        // equal entry, as List.Remove compares them.
        List<IngredientConfig> unmatched = new List<IngredientConfig>(inputList);
        foreach (IngredientConfig ic in recipe.input) {
            if (unmatched.Remove(ic)) {
                matched++;
            }
            else {
                return false;
            }
        }
        // Leftover contents make the counts differ: recipe [A] against contents [A, B] gives 1
        // match for 2 entries and fails.
        return matched == inputList.Count;
    }

    IEnumerator Timer(float time) {
        display.EnableObjects(true);

        // isProcessing blocks OnUse, extraction and the prompts until the run ends.
        isProcessing = true;
        if (audioSource) {
            audioSource.PlayOneShot(soundOnActivation);
            if (audioSource.clip) {
                audioSource.Play();
            }
        }
        if (animator) {
            animator.SetBool("IsProcessing", true);
        }
        // With a zero or negative time, the loop is skipped and the run finishes in the same call.
        if (time > 0f) {
            this.onIngredientsChanged.Invoke(inputList);
            float passedTime = 0f;
            while (passedTime < time) {
                yield return null;
                passedTime += Time.deltaTime;
                // Progress is clamped to 1: for a 2 second run, frames adding up to 1 second
                // report 0.5.
                onTimerTick.Invoke(Mathf.Min(passedTime / time, 1f));
            }
        }
        // The flag is cleared before FinishProcess so that its refocus sees an idle station.
        isProcessing = false;
        onTimerTick.Invoke(1f);

        FinishProcess();
    }

    public void AssignRecipe(Recipe rec) {
        rec.assignedProcessor = this;
        this.recipes.Add(rec);
    }

    public void setScienceController(ScienceController sc) {
        this.scienceController = sc;
    }

    /// <summary>
    /// True when the given list fits within the inputs of at least one recipe.
    /// </summary>
    public bool IsPartOfRecipe(List<IngredientConfig> list) {
        foreach (Recipe rec in this.recipes) {
            if (ScienceController.IsSubset(list, rec.input)) {
                return true;
            }
        }
        return false;
    }

    public IngredientConfig GetLatestIngredient() {
        if (inputList == null || inputList.Count == 0) {
            return null;
        }
        else {
            return inputList[inputList.Count - 1];
        }
    }

    public GameObject GetLatestPrefab() {
        if (substancePrefab == null || substancePrefab.Length == 0) {
            return null;
        }
        else if (indexPrefabList == null || indexPrefabList.Count == 0) {
            return ScienceController.Rand(substancePrefab);
        }
        else {
            // The last index matches the last ingredient because both lists grow and shrink
            // together.
            return substancePrefab[indexPrefabList[indexPrefabList.Count - 1]];
        }
    }

    public void RemoveLatestIngredient() {
        if (inputList == null || inputList.Count == 0 || isProcessing || !allowExtraction) {
            return;
        }

        inputList.RemoveAt(inputList.Count - 1);
        // Both lists lose their last entry together to stay in step.
        indexPrefabList.RemoveAt(indexPrefabList.Count - 1);

        onIngredientsChanged.Invoke(inputList);
        currentOutputPrefabIndex = -1;
        display.UpdateDisplayedIngredient(currentOutputPrefabIndex, substancePrefab);
    }

    public Rigidbody GetObjectToBePicked() {
        if (inputList == null || inputList.Count == 0 || isProcessing || !allowExtraction) {
            return null;
        }

        // The copy is spawned before removal, because GetLatestPrefab and GetLatestIngredient read
        // the entry that is about to go.
        GameObject outputObject = Instantiate(GetLatestPrefab(), spawnPoint.position, spawnPoint.rotation, null);
        Ingredient ingredient = outputObject.GetComponent<Ingredient>();
        ingredient.SetConfig(GetLatestIngredient());

        RemoveLatestIngredient();

        return outputObject.GetComponent<Rigidbody>();
    }

    public bool IsProcessing() {
        return isProcessing;
    }
}
