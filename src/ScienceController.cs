/*
 * Builds a random chain of recipes at scene start, hands each recipe to a processor, spawns
 * ingredient and hint objects, and counts pickups on the HUD. Start checks the inspector fields
 * and gives itself to each processor. It then runs MakeScience, AssignProcessors and Spawns in
 * that order, because each step reads the lists the one before it filled: startIngredients,
 * recipeList and maxHintsPossible. MakeScience works backwards from the solutions to the start
 * ingredients. AssignProcessors serves the processor with the fewest candidate recipes first.
 * Spawns places the start ingredients and writes recipe hints into text objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScienceController : MonoBehaviour
{
    /// <summary>
    /// Chance for each free input slot to get a distributable, compared against a Random.Range(0,
    /// 1) roll.
    /// </summary>
    public float distOccurenceFactor = 0.3f;
    /// <summary>
    /// Caps on distributables over the whole game and within one recipe.
    /// </summary>
    public int maxDistAmountGame = 1;
    public int maxDistAmountRecipe = 1;
    /// <summary>
    /// When set, Spawns fills every ingredient spawn and every hint spawn instead of stopping at
    /// the needed count.
    /// </summary>
    public bool testMode;

    public IngredientConfig[] ingredients;
    public IngredientConfig[] distributables;
    public IngredientConfig[] solutions;
    public Processor[] processors;
    public SolutionProcessor solProc;

    public GameObject[] substancePrefabs;
    public GameObject[] hintPrefabs;
    public List<Text> hintTexts;

    public GameConfig config;

    /// <summary>
    /// Shared generator for ingredient draws and shuffles; codes, distributable rolls and Rand use
    /// UnityEngine.Random instead.
    /// </summary>
    private static System.Random rnd = new System.Random();

    /// <summary>
    /// Number of recipe steps still to build; MakeScience counts it down to zero.
    /// </summary>
    private int gameLength;

    private List<Recipe> recipeList = new List<Recipe>();
    public HudController HUD;

    private List<IngredientConfig> startIngredients = new List<IngredientConfig>();
    private List<IngredientConfig> nonStartIngredients = new List<IngredientConfig>();

    /// <summary>
    /// Non-distributable recipe inputs placed so far, so each non-start ingredient is used as an
    /// input at most once.
    /// </summary>
    private List<IngredientConfig> usedIngredients = new List<IngredientConfig>();
    private int foundIngredients;
    private int foundRecipes;
    /// <summary>
    /// Number of hint objects to spawn, that is, recipes not covered by the preset hintTexts.
    /// </summary>
    private int maxHintsPossible;

    private void Start()
    {
        if (config == null)
            Debug.LogError("Config isn't set up in ScienceController!");

        // These checks only log an error; Start still goes on.
        if (ingredients == null || ingredients.Length <= 0 || config.GetDifficulty().startIngredients > ingredients.Length)
            Debug.LogError("ingredients in ScienceController isn't set properly!");
        if (distributables == null || distributables.Length <= 0)
            Debug.LogError("distributables in ScienceController isn't set properly!");
        if (solutions == null || solutions.Length <= 0)
            Debug.LogError("solutions in ScienceController isn't set properly!");
        if (processors == null || processors.Length <= 0)
            Debug.LogError("processors in ScienceController isn't set properly!");
        if (solProc == null)
            Debug.LogError("solution processor in ScienceController isn't set properly!");

        if (processors != null)
        {
            foreach (Processor proc in processors)
            {
                proc.setScienceController(this);
            }
        }

        // Order matters: AssignProcessors needs recipeList, and Spawns needs startIngredients and
        // recipeList.
        MakeScience();
        AssignProcessors();
        Spawns();
    }

    private void MakeScience()
    {
        gameLength = config.GetDifficulty().gameLength;
        Debug.Log("Game Length is: " + gameLength);

        solProc.solutions = solutions;

        // Largest maxFill of any processor, at least 1; it caps the number of inputs per recipe.
        int maxInputAmount = 1;
        foreach (Processor p in processors)
        {
            maxInputAmount = Math.Max(p.maxFill, maxInputAmount);
        }

        //Number of start ingredients       
        int numberOfStartIngredients = solutions.Length
                                       + gameLength / 3;
        Debug.Log("Amount of start ingredients is " + numberOfStartIngredients);
        // Draws distinct start ingredients: on a duplicate, i-- repeats the iteration. Example: 2
        // solutions and gameLength 7 give 2 + 7/3 = 4 draws.
        for (int i = 0; i < numberOfStartIngredients; i++)
        {
            //Add a number of ingredients which will be start ingredients
            int num = rnd.Next(ingredients.Length);
            if (startIngredients.Contains(ingredients[num]))
                i--;
            else
                startIngredients.Add(ingredients[num]);
        }

        //Get Ingredients that are not in the start ingredients
        nonStartIngredients = GetDifference(new List<IngredientConfig>(ingredients), startIngredients);

        //Contains ingredients for solutions
        List<IngredientConfig> currentIngredients = new List<IngredientConfig>(solutions);

        //Count of distributables used
        int distUsed = 0;

        // Each pass makes one recipe. Its output is one frontier item, which its inputs replace on
        // the frontier, so the tree grows from the solutions down to the raw start ingredients.
        while (gameLength > 0) //generate recipe tree bottom-up
        {
            List<IngredientConfig> currentList = new List<IngredientConfig>();

            /* 
             * startNotUsed = set of all ingredients which are 
             * in starting but are not part of currentIngredients
             */
            List<IngredientConfig> startNotUsed = GetDifference(startIngredients, currentIngredients);

            /*
             * curNotUsed = set of all ingredients which are in 
             * currentIngredients but are not in starting
             */
            List<IngredientConfig> curNotUsed = GetDifference(currentIngredients, startIngredients);

            /*
             * Example: stepsLeft = 1; maxInputAmount = 3
             * There are 4 in startNotUsed. In the last step, only 3 can be used. 
             * Therefore 1 must be used in this step.
             * return: 1
             */
            int minStartIngredients = Math.Max(0, startNotUsed.Count -
                Math.Min(startIngredients.Count - currentIngredients.Count + (gameLength - 1),
                    maxInputAmount * (gameLength - 1)
                )
            );

            // Only logs; generation still goes on with the value.
            if (minStartIngredients > maxInputAmount)
                Debug.LogError("Configuration impossible for ScienceController in step " + gameLength 
                                + ". MinStartIngredients is " +  minStartIngredients 
                                + " and maxInputAmount is " + maxInputAmount);

            /*
             * inputCount = number of randomly chosen ingredients that are used
             * for the current recipe. It is equal to the amount of inputs of the recipe.
             * It is between minStartIngredients and the minimum value between
             *               number of ingredients startNotUsed 
             * and the maximum number of ingredients that are used in every step
             */
           int inputCount = rnd.Next(Math.Max(minStartIngredients, 1),
                                        Math.Min(startIngredients.Count - currentIngredients.Count,maxInputAmount) + 1);
            

            //Distributables
            //Now decide how many distributables are used.
            int distUsedForCurrentRecipe = 0;
            // One roll per slot that inputCount leaves free. Example: maxInputAmount 3 and
            // inputCount 1 give two rolls, each also limited by the game and recipe caps.
            for (int i = 0; i < maxInputAmount - inputCount; i++)
            {
                if (distUsed < maxDistAmountGame && distUsedForCurrentRecipe < maxDistAmountRecipe)
                {
                    if (UnityEngine.Random.Range(0f, 1f) <= distOccurenceFactor)
                    {
                        distUsedForCurrentRecipe++;
                        distUsed++;
                    }
                }
            }

            //Choose a num of ingredients from startNotUsed which are in the recipe
            //The chosen ingredients are added to currenList
            for (int i = 0; i < minStartIngredients; i++)
            {
                int num = -1;
                while(num == -1 || currentList.Contains(startNotUsed[num]))
                    num = rnd.Next(0, startNotUsed.Count);
                currentList.Add(startNotUsed[num]);
            }

            //Choose the necessary amount of more ingredients to be used in recipe
            List<IngredientConfig> difference = GetDifference(nonStartIngredients, usedIngredients); //In nonStartIngredients and not in used
            // Breaking here leaves the frontier unfinished, which the SetEquals check below then
            // reports.
            if (difference.Count < inputCount)
            {
                Debug.LogError("Not enough allowed ingredients!");
                break;
            }
            // Caps new non-start inputs so that the non-start frontier never holds more items than
            // steps remain. Example: gameLength 3 and curNotUsed 1 allow 2; after this recipe
            // removes its output, at most 2 are left for 2 steps.
            int moreCount = Math.Min(inputCount - currentList.Count, gameLength - curNotUsed.Count);
            for (int i = 0; i < moreCount; i++)
            {
               int num = -1;
               while (num == -1 || num >= difference.Count || currentList.Contains(difference[num]))
                    num = rnd.Next(0, difference.Count);
               currentList.Add(difference[num]);
            }

            //Choose distributables to be used
            for (int i = 0; i < distUsedForCurrentRecipe; i++)
            {
                int num = -1;
                while (num == -1 || currentList.Contains(distributables[num]))
                    num = rnd.Next(0, distributables.Length);
                currentList.Add(distributables[num]);
            }

            // Retries until it picks a non-start item. While solutions remain, index 0 is chosen;
            // new inputs are appended at the end, so the first recipes built are the ones
            // producing the solutions.
            int outputIndex = -1;
            while (outputIndex == -1 || startIngredients.Contains(currentIngredients[outputIndex]))
            {
                if(GetIntersection(currentIngredients, solutions.ToList()).Count > 0)
                    outputIndex = 0; //immediate progress stuff comes first
                else
                    outputIndex = rnd.Next(0, currentIngredients.Count);
            }
            Recipe r = new Recipe(currentList, currentIngredients[outputIndex]);
            recipeList.Add(r);
            currentIngredients.RemoveAt(outputIndex);
            currentIngredients.AddRange(GetDifference(currentList, distributables.ToList()));
            usedIngredients.AddRange(GetDifference(currentList, distributables.ToList()));
            gameLength--;
        }

        if (!SetEquals(currentIngredients, startIngredients))
            Debug.LogError("Warning, currentIngredients are not the same as" +
                           " start ingredients!! Something went wrong in MakeScience");
    }

    /// <summary>
    /// Collects, for each processor, the recipes whose input count lies within its
    /// minFill..maxFill. It then repeatedly gives a random candidate recipe to the processor with
    /// the fewest candidates and removes that recipe from every list, until all lists are empty. A
    /// recipe that fits no processor is never assigned.
    /// </summary>
    private void AssignProcessors()
    {
        //Find recipes, the processors can do
        List<Recipe>[] possibleRecipesForProcessors = new List<Recipe>[processors.Length];
        int minId = -1;

        for (int i = 0; i < processors.Length; i++)
        {
            possibleRecipesForProcessors[i] = new List<Recipe>();
            foreach (Recipe r in recipeList)
            {
                if (r.input.Count <= processors[i].maxFill && r.input.Count >= processors[i].minFill)
                {
                    possibleRecipesForProcessors[i].Add(r);
                }
            }

            //does this processor have fewer possible recipes?
            if ((minId == -1 && possibleRecipesForProcessors[i].Count > 0)
                || (minId > -1 && possibleRecipesForProcessors[i].Count > 0 && possibleRecipesForProcessors[i].Count < possibleRecipesForProcessors[minId].Count))
            {
                minId = i;
            }
            
        }

        //Go through processors with lowest number of assigned recipes first
        int cnt = 0;
        while (minId != -1)
        {
            // Not reached: minId is only ever set for a processor with a non-empty list.
            if (possibleRecipesForProcessors[minId].Count == 0)
            {
                break;
            }
            int num = rnd.Next(0, possibleRecipesForProcessors[minId].Count);
            Recipe r = possibleRecipesForProcessors[minId][num];
            // Timer example: standardTime 60 with processorSpeedMultiplier 1.5 gives 40.
            r.code = GetCode(processors[minId].minCodeLength, processors[minId].maxCodeLength);
            r.timer = processors[minId].standardTime / config.GetDifficulty().processorSpeedMultiplier;

            processors[minId].AssignRecipe(r);
            cnt++;
            minId = -1;
            //Remove this recipe from possible
            for (int i = 0; i < processors.Length; i++)
            {
                if (possibleRecipesForProcessors[i].Contains(r))
                    possibleRecipesForProcessors[i].Remove(r);
            }

            //Search for next processor
            for (int i = 0; i < processors.Length; i++)
            {
                // Fewest remaining candidates wins; on a tie, the processor holding fewer assigned
                // recipes wins.
                if ((minId == -1 && possibleRecipesForProcessors[i].Count > 0)
                    || (minId > -1 && possibleRecipesForProcessors[i].Count > 0
                                   && (possibleRecipesForProcessors[i].Count < possibleRecipesForProcessors[minId].Count
                                       || (possibleRecipesForProcessors[i].Count == possibleRecipesForProcessors[minId].Count
                                           && processors[i].recipes.Count < processors[minId].recipes.Count))))
                {
                    minId = i;
                }
            }
        }

        // Can be lower than recipeList.Count when some recipes fit no processor.
        Debug.Log("Recipes assigned: " + cnt);
    }

    private void Spawns()
    {
        List<Vector3> spawns = new List<Vector3>();
        List<Transform> hintSpawns = new List<Transform>();
        // Spawn points are the children of the direct children named IngredientSpawns and
        // HintSpawns.
        foreach (Transform spawn in transform)
        {
            if (spawn.name == "IngredientSpawns")
            {
                foreach (Transform pos in spawn)
                {
                    spawns.Add(pos.position);
                }
            }
            if (spawn.name == "HintSpawns")
            {
                foreach (Transform h in spawn)
                {
                    hintSpawns.Add(h);
                }
            }
        }

        int i = 0;
        // Shuffles the spawn points with random sort keys. The first startIngredients.Count of
        // them get start ingredients; any extra, only in test mode, get a random config.
        foreach (Vector3 spawn in spawns.OrderBy(x => rnd.Next()))
        {
            GameObject substanceObject = Instantiate(
                Rand(substancePrefabs),
                spawn, 
                Quaternion.identity);
        
            if (i < startIngredients.Count)
                substanceObject.GetComponent<Ingredient>()
                    .SetConfig(startIngredients[i]);
            else
                substanceObject.GetComponent<Ingredient>()
                    .SetConfig(IngredientConfig.GetRandom(1)[0]);
            
            Interactable interactable = substanceObject.GetComponent<Interactable>();
            interactable.onPickUp.AddListener(IncreaseFoundIngredients);
            i++;
            if (!testMode && i >= startIngredients.Count) break;
        }

        //Only spawn one hint object per recipe
        maxHintsPossible = Math.Max(0, recipeList.Count - hintTexts.Count);

        i = 0;
        //first, spawn random hint objects
        foreach (Transform spawn in hintSpawns.OrderBy(x => rnd.Next()))
        {
            if (!testMode && i >= maxHintsPossible) break; //spawn enough hints and then stop

            GameObject hintObject = Instantiate(
                Rand(hintPrefabs),
                spawn.position,
                spawn.rotation);
            Interactable inter = hintObject.GetComponent<Interactable>();
            inter.onPickUp.AddListener(IncreaseFoundRecipes);
            // Test-mode extras beyond maxHintsPossible add no text, so they stay blank.
            if (i < maxHintsPossible)
                hintTexts.Add(FindDeepChild(hintObject.transform, "hint_text").GetComponent<Text>());
            i++;
        }
        if (i < maxHintsPossible) Debug.LogError("Couldn't spawn enough hints!");

        //second, spawn actual hints there
        i = 0;
        // Writes recipe i into the i-th text of a shuffled hintTexts, so preset and spawned texts
        // get recipes in random order; the loop stops after the last recipe.
        foreach (Text t in hintTexts.OrderBy(x => rnd.Next()))
        {
            // World width is sizeDelta.x times the localScale.x of every ancestor. Example: 200 *
            // 0.01 * 0.2 = 0.4, which is under 0.5, so true is passed.
            var worldWidth = t.rectTransform.sizeDelta.x * getUpperScaledSizeX(t.transform);
            t.text = recipeList[i].ToHintString(worldWidth < 0.5f);
            i++;
            if (i >= recipeList.Count) break;
        }

        // Shows zero found against the totals to find.
        HUD.IncreaseFoundRecipes(0, maxHintsPossible);
        HUD.IncreaseFoundIngredients(0, startIngredients.Count);
    }

    /// <summary>
    /// Returns minLength random digits plus 0 to (maxLength - minLength) more; the +1 is needed
    /// because the int Range excludes its maximum. Example: 3 and 5 give codes of 3 to 5 digits.
    /// </summary>
    private static string GetCode(int minLength, int maxLength)
    {
        string c = string.Empty;
        for (int i = 0; i < minLength; i++)
        {
            c += Rand( new [] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" } );
        }
        int k = UnityEngine.Random.Range(0, Math.Max(0, maxLength - minLength) + 1);
        for (int i = 0; i < k; i++)
        {
            c += Rand(new [] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" });
        }
        return c;
    }

    /// <summary>
    /// Product of localScale.x from this transform up to the root.
    /// </summary>
    private static float getUpperScaledSizeX(Transform obj)
    {
        if (obj.parent)
        {
            return obj.transform.localScale.x * getUpperScaledSizeX(obj.parent);
        }
        else
        {
            return obj.transform.localScale.x;
        }
    }

    /// <summary>
    /// Depth-first search: each level checks its direct children through Find before going into
    /// their subtrees.
    /// </summary>
    public static Transform FindDeepChild(Transform aParent, string aName)
    {
        var result = aParent.Find(aName);
        if (result != null)
            return result;
        foreach(Transform child in aParent)
        {
            result = FindDeepChild(child, aName);
            if (result != null)
                return result;
        }
        return null;
    }

    /*
     * Returns true iff all elements of of list are distributable (also if list is null)
     */
    public bool OnlyDistributable(List<IngredientConfig> list)
    {
        if (list != null)
            foreach (IngredientConfig i in list)
            {
                if (!distributables.Contains(i))
                    return false;
            }
        return true;
    }

    public void IncreaseFoundRecipes(Interactor interactor, Interactable interactable)
    {
        // Removing the listener means each object counts only once.
        interactable.onPickUp.RemoveListener(IncreaseFoundRecipes);
        HUD.IncreaseFoundRecipes(++foundRecipes, maxHintsPossible);
    }

    public void IncreaseFoundIngredients(Interactor interactor, Interactable interactable)
    {
        interactable.onPickUp.RemoveListener(IncreaseFoundIngredients);
        HUD.IncreaseFoundIngredients(++foundIngredients, startIngredients.Count);
    }

    public int GetFoundIngredientsCount()
    {
        return foundIngredients;
    }

    public int GetFoundRecipesCount()
    {
        return foundRecipes;
    }

    public int GetStartIngredientsCount()
    {
        return startIngredients.Count;
    }

    public int GetStartRecipesCount() //recipes on the preset hint texts need no finding
    {
        return maxHintsPossible;
    }

    /*
     * All elements in a which are in b
     */
    public static List<T> GetIntersection<T>(List<T> a, List<T> b)
    {
        List<T> intersection = new List<T>();
        foreach (T t in a)
        {
            if (b.Contains(t)) intersection.Add(t);
        }
        return intersection;
    }

    /// <summary>
    /// Keeps the order and duplicates of a and compares with Contains; GetIntersection works the
    /// same way.
    /// </summary>
    public static List<T> GetDifference<T>(List<T> a, List<T> b)
    {
        List<T> difference = new List<T>();
        foreach (T t in a)
        {
            if (!b.Contains(t)) difference.Add(t);
        }
        return difference;
    }

    /// <summary>
    /// Compares membership only; duplicates and order are ignored.
    /// </summary>
    public static bool SetEquals<T>(List<T> a, List<T> b)
    {
        return IsSubset(a, b) && IsSubset(b, a);
    }

    public static bool IsSubset<T>(List<T> a, List<T> b)
    {
        foreach (T t in a)
        {
            if (!b.Contains(t)) return false;
        }
        return true;
    }

    public static List<T> conjunctedList<T>(List<T> a, List<T> b)
    {
        List<T> ret = new List<T>();
        ret.AddRange(a);
        ret.AddRange(b);
        return ret;
    }

    public static List<T> conjunctedList<T>(List<T> a, T b)
    {
        // With a null b, a itself is returned rather than a new list.
        if (b != null)
            return conjunctedList(a, new List<T> {b});
        else
            return a;
    }

    public static T Rand<T>(List<T> a)
    {
        return a[UnityEngine.Random.Range(0, a.Count)];
    }

    /// <summary>
    /// The int Range excludes its maximum, so any index from 0 to Length - 1 can come up.
    /// </summary>
    public static T Rand<T>(T[] a)
    {
        return a[UnityEngine.Random.Range(0, a.Length)];
    }   
}
