/*
 * Applies an IngredientConfig to this object. The config's name becomes the Interactable's
 * description, and its color tints the optional fluid renderer and the Interactable's normal
 * color. It runs on Awake and on every SetConfig.
 */
using UnityEngine;

public class Ingredient : MonoBehaviour
{
    public MeshRenderer fluidRenderer;
    [SerializeField]
    private IngredientConfig config;

    void Awake()
    {
        ApplyConfig();
    }

	// Update is called once per frame
	void Update () {
		
	}

    public void SetConfig(IngredientConfig config)
    {
        // A null config is ignored, so the previous config and its applied look stay in place.
        if (!config)
            return;
        this.config = config;
        ApplyConfig();
    }

    private void ApplyConfig()
    {
        if (!config)
            return;

        GetComponent<Interactable>().description = config.ingredientName;
        if (fluidRenderer)
        {
            fluidRenderer.material.color = config.color;
            fluidRenderer.material.SetColor("_EmissionColor", config.color);
        }
        GetComponent<Interactable>().setNormalColor(config.color);
    }

    public IngredientConfig GetConfig()
    {
        return config;
    }
}
