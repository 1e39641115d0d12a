/*
 * Shows a processor's contents: each ingredient colours one fluid mesh in order, and an optional
 * prefab stands frozen at a spawn point as the newest ingredient. While a process runs,
 * StartProcessAnimation locks the meshes and saves their colours. UpdateProcessAnimation then
 * fades them toward the recipe's first output. Meanwhile UpdateFluids only stores the latest list
 * until OnProcessEnd unlocks and applies it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProcessorDisplay : MonoBehaviour {
    public MeshRenderer[] fluidMeshes;
    public GameObject[] activationObjects;
    public bool fadeIngredients = true;
    public bool showExtraIngredient;
    public Transform ingredientSpawn;
    public float[] sizes = new float[] { 1f, 1f, 1f };
    public float[] yOffsets = new float[3];

    private GameObject ingredientObject;
    private IngredientConfig lastIngredient;
    private List<Color> fluidColors;
    private IngredientConfig newIngredient;
    private bool lockMeshes;
    private List<IngredientConfig> currentMeshList;

    void Start() {
        UpdateFluids(null);
        EnableObjects(false);
    }

    public void EnableObjects(bool active) {
        if (activationObjects != null) {
            foreach (GameObject ao in activationObjects) {
                // We do it this way to prevent errors if someone deleted an object.
                if (ao) {
                    ao.SetActive(active);
                }
            }
        }
    }

    public void OnProcessEnd() {
        lockMeshes = false;
        if (currentMeshList != null) {
            UpdateFluids(currentMeshList);
            currentMeshList = null;
        }
    }

	public void UpdateFluids(List<IngredientConfig> list) {
		if (lockMeshes) {
			// Only the latest list is kept while locked. A deferred null leaves the meshes as the
			// animation left them.
			currentMeshList = list;
			return;
		}

		foreach (var mr in fluidMeshes) {
			mr.gameObject.SetActive(false);
		}
		
		// An empty list hides every mesh and keeps the previous lastIngredient.
		if (list == null || list.Count == 0) {
			return;
		}

		// Ingredients beyond the mesh count are not drawn, yet lastIngredient is still the final
		// entry. With five ingredients and three meshes, meshes 0 to 2 show the first three and
		// lastIngredient is the fifth.
		for (int i = 0; i < list.Count; i++) {
			if (i >= fluidMeshes.Length) {
				break;
			}

			fluidMeshes[i].gameObject.SetActive(true);
			fluidMeshes[i].material.color = list[i].color;
			fluidMeshes[i].material.SetColor("_EmissionColor", list[i].color);
		}
		lastIngredient = list[list.Count - 1];
	}

    public void UpdateDisplayedIngredient(int prefabIndex, GameObject[] prefabs) {
        // Remove the previous ingredient if there is one.
        if (ingredientObject != null) {
            // Deactivated first because Destroy only takes effect at the end of the frame.
            ingredientObject.SetActive(false);
            Destroy(ingredientObject);
        }

        // An index of -1 or one out of range clears the display.
        if (prefabIndex == -1 || prefabs == null || prefabs.Length <= prefabIndex) {
            ingredientObject = null;
            return;
        }

        if (showExtraIngredient) {
            // Offset and scale for the index fall back to 0 and 1 when the arrays are shorter than
            // the index.
            float yOffset = yOffsets != null && prefabIndex < yOffsets.Length ? yOffsets[prefabIndex] : 0f;
            Vector3 position = new Vector3(ingredientSpawn.position.x, ingredientSpawn.position.y + yOffset, ingredientSpawn.position.z);
            ingredientObject = Instantiate(prefabs[prefabIndex], position, ingredientSpawn.rotation);
            float s = sizes != null && prefabIndex < sizes.Length ? sizes[prefabIndex] : 1f;
            ingredientObject.transform.localScale = new Vector3(s, s, s);
            ingredientObject.GetComponent<Ingredient>().SetConfig(lastIngredient);
            // Freezing position and rotation keeps the shown ingredient fixed at the spawn point.
            ingredientObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            ingredientObject.SetActive(true);
        }
    }

    public void StartProcessAnimation(Recipe recipe) {
        lockMeshes = true;
        if (recipe != null && recipe.output != null && recipe.output.Count > 0) {
            // A recipe without output keeps the previous target ingredient.
            newIngredient = recipe.output[0];
        }

        if (fluidMeshes != null && fluidMeshes.Length > 0) {
            // Start colours are saved per mesh, matched by index, so the fade blends from where it
            // began.
            fluidColors = new List<Color>();
            foreach (MeshRenderer mesh in fluidMeshes) {
                fluidColors.Add(mesh.material.color);
            }
        }
		else {
			fluidColors = null;
		}
	}
		
	/// <summary>
	/// Color.Lerp clamps percentage to 0–1. At 0.5, each colour is halfway between its start and
	/// the output's colour. Every fluid mesh is shown during the fade, including ones UpdateFluids
	/// had hidden.
	/// </summary>
	public void UpdateProcessAnimation(float percentage) {
        if (!lastIngredient || !newIngredient || !fadeIngredients) {
            return;
        }

        if (ingredientObject) {
            ingredientObject.GetComponent<Ingredient>().fluidRenderer.material.color = Color.Lerp(lastIngredient.color, newIngredient.color, percentage);
            ingredientObject.GetComponent<Ingredient>().fluidRenderer.material.SetColor("_EmissionColor", Color.Lerp(lastIngredient.color, newIngredient.color, percentage));
		}

		if (fluidMeshes != null && fluidMeshes.Length > 0) {
			for (int i = 0; i < fluidMeshes.Length; i++) {
				MeshRenderer mesh = fluidMeshes[i];
				mesh.gameObject.SetActive(true);
				mesh.material.SetColor("_EmissionColor", Color.Lerp(fluidColors[i], newIngredient.color, percentage));
				mesh.material.color = Color.Lerp(fluidColors[i], newIngredient.color, percentage);
			}
		}
    }
}
