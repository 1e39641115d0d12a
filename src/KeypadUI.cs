/*
 * Forwards keypad button actions to the assigned code target and shows or hides the panel. Each
 * forward is skipped while no target is set. Showing unlocks the cursor through GameController;
 * hiding relocks it and asks the Interactor to refocus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KeypadUI : MonoBehaviour
{
    public ICodeInterface target;
    public Text displayText;
    private GameController gameController;
    private Interactor interactor;

    private void Awake() {
        gameController = FindObjectOfType<GameController>();
        interactor = FindObjectOfType<Interactor>();
    }

    public void DisplayText(string text) {
        if (displayText)
            displayText.text = text;
    }

    public void Clear() {
        if (target != null)
            target.Clear();
    }

    public void Confirm() {
        Hide();
        if (target != null)
            target.Confirm();
    }
    
    public void Remove(int count) {
        if (target != null)
            target.Remove(count);
    }
    
    public void Add(string code) {
        if (target != null)
            target.Add(code);
    }

    public void Enter(string code) {
        if (target != null)
            target.Enter(code);
    }

    public void Show() {
        gameObject.SetActive(true);
        gameController.LockCursor(false);
    }

    public void Hide() {
        // Returns early when already hidden, so repeated calls do not relock the cursor or refocus
        // again.
        if (!gameObject.activeSelf)
            return;
        gameObject.SetActive(false);
        gameController.LockCursor(true);
        interactor.ReFocus();
    }
}
