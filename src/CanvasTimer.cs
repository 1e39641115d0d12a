/*
 * Shows a world-space label with ingredient names and a progress fill for the Processor found
 * among its parents. Start subscribes to that Processor's timer-tick and ingredient-change events.
 * Each frame the label can turn to face the main camera. The ingredient text shows only while the
 * camera is within visibleDistance and the timer is hidden, so the fill bar and the list never
 * appear together.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Carries a progress value; updateTimer treats 1 or more as finished.
/// </summary>
public class TickEvent : UnityEvent<float> { }

[System.Serializable]
public class IngEvent : UnityEvent<List<IngredientConfig>> { }

public class CanvasTimer : MonoBehaviour {
    private Camera mainCamera;
    public TextMeshProUGUI ingredientsDisplay;
    public GameObject timerRoot;
    public Image timerFill;
    public bool lookRotation = true;
    public float visibleDistance = 5;

    private void Start() {
        mainCamera = Camera.main;

        var parent = GetComponentInParent<Processor>();
        parent.onTimerTick.AddListener(updateTimer);
        parent.onIngredientsChanged.AddListener(updateIngredients);

        ingredientsDisplay.text = string.Empty;
        timerRoot.SetActive(false);
    }

    private void Update() {
        var diff = transform.position - mainCamera.transform.position;

        if (lookRotation) {
            transform.rotation = Quaternion.LookRotation(diff);
        }

        // Reads activeSelf as left by the latest tick, so the list stays hidden while a timer is
        // running.
        if (diff.magnitude <= visibleDistance && !timerRoot.activeSelf)
            ingredientsDisplay.gameObject.SetActive(true);
        else
            ingredientsDisplay.gameObject.SetActive(false);
    }

    private void updateTimer(float percentage) {
        timerFill.fillAmount = percentage;

        // A value of 1 or more hides the bar; any lower value shows it, e.g. 0.4 fills 40% and
        // activates the root.
        if (percentage >= 1) {
            timerRoot.SetActive(false);
        } else if (!timerRoot.activeSelf) {
            timerRoot.SetActive(true);
        }
    }

    private void updateIngredients(List<IngredientConfig> ingList) {
        string description = string.Empty;
        // A null or empty list leaves description empty, which clears the label.
        if (ingList != null && ingList.Count > 0) {
            for (int i = 0; i < ingList.Count; ++i) {
                description += ingList[i].ingredientName;
                // A newline goes only between names, so [A, B] gives "A\nB" with no trailing
                // break.
                if (i + 1 < ingList.Count) {
                    description += "\n";
                }
            }
        }
        ingredientsDisplay.text = description;
    }
}
