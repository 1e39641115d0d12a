/*
 * Lets the player rebind named CustomInput inputs by clicking a button per input and pressing a
 * key. Init maps each name to its button, labels it with the current key and wires its click. A
 * click stops any rebind in progress, then starts a coroutine that blanks the button, waits for a
 * key and stores it after unbinding that key everywhere else. Init must run before any click.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/**
 * This class handles customizing of controls
 */
public class ControlSettingsController : MonoBehaviour {
    /// <summary>
    /// Handle of the running rebind and the input it is for; Apply uses both to cancel it and
    /// restore the button.
    /// </summary>
    Coroutine listenForKeyCoroutine;
    string listeningInputName;

    // Buttons for movement controls
    public Button moveForwardButton;
    public Button moveLeftButton;
    public Button moveBackwardButton;
    public Button moveRightButton;
    public Button moveJumpButton;
    public Button moveRunButton;
    public Button moveCrouchButton;
    public Button moveTurnLeftButton;
    public Button moveTurnRightButton;
    public Button moveLookUpButton;
    public Button moveLookDownButton;

    // Buttons for interaction controls
    public Button interactionUseButton;
    public Button interactionCarryHoldButton;
    public Button interactionCarryToggleButton;
    public Button interactionUseCarryButton;
    public Button interactionRotateObjectButton;

    private Dictionary<string, Button> buttonMap;

    /**
     * Initializes the controller
     */
    public void Init() {
        buttonMap = new Dictionary<string, Button>();

        // Assign movement buttons
        AssignButton(moveForwardButton, "Forward");
        AssignButton(moveBackwardButton, "Backward");
        AssignButton(moveLeftButton, "Left");
        AssignButton(moveRightButton, "Right");
        AssignButton(moveJumpButton, "Jump");
        AssignButton(moveRunButton, "Run");
        AssignButton(moveCrouchButton, "Crouch");
        AssignButton(moveTurnLeftButton, "Turn Left");
        AssignButton(moveTurnRightButton, "Turn Right");
        AssignButton(moveLookUpButton, "Look Up");
        AssignButton(moveLookDownButton, "Look Down");

        // Assign interaction buttons
        AssignButton(interactionUseButton, "Use");
        AssignButton(interactionCarryHoldButton, "Carry");
        AssignButton(interactionCarryToggleButton, "Carry Toggle");
        AssignButton(interactionUseCarryButton, "Combined Use");
        AssignButton(interactionRotateObjectButton, "Rotate Object");
    }

    /** 
     * Stops listening for a key
     */
    public void Apply() {
        if (listenForKeyCoroutine != null) {
            StopCoroutine(listenForKeyCoroutine);
            // The stopped rebind gives its button back with the key it had.
            buttonMap[listeningInputName].enabled = true;
            SetButtonLabel(buttonMap[listeningInputName], CustomInput.GetKeyCode(listeningInputName));
        }
    }

    /**
     * Helper method to assign a button to a key
     */
    private void AssignButton(Button button, string inputName) {
        buttonMap[inputName] = button;
        // Clearing listeners first keeps a repeated Init from stacking handlers on one button.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            // Stopping the previous rebind first means only one input listens for a key at a time.
            Apply();
            listeningInputName = inputName;
            listenForKeyCoroutine = StartCoroutine(RebindKey(button, inputName));
        });
        SetButtonLabel(button, CustomInput.GetKeyCode(inputName));
    }

    /**
     * Rebinds a button
     */
    private IEnumerator RebindKey(Button button, string inputName) {
        // Clear button
        SetButtonLabel(button, "?");
        // Disabled so the button cannot be clicked again while waiting for a key.
        button.enabled = false;

        // Listen for new key
        yield return ListenForKey(inputName);

        // Assign new key
        button.enabled = true;
        // Runs only after the nested ListenForKey coroutine has stored the key, so the label shows
        // the new mapping.
        SetButtonLabel(button, CustomInput.GetKeyCode(inputName));
    }

    /**
     * Coroutine to listen for a key to be pressed
     */
    private IEnumerator ListenForKey(string inputName) {
        KeyCode pressedKey;
        // Polls once per frame. Escape keeps the input's current key, so cancelling leaves the
        // binding as it was.
        while (true) {
            if (Input.anyKeyDown) {
                pressedKey = GetPressedKey();
                if (pressedKey == KeyCode.Escape) {
                    pressedKey = CustomInput.GetKeyCode(inputName);
                }
                break;
            }

            yield return null;
        }

        // Any input already using the pressed key, this one included, is unbound and its label
        // cleared. Rebinding Use to Jump's key leaves Jump with no key. If no key was identified,
        // the input ends up unbound.
        if (pressedKey != KeyCode.None) {
            // Remove if used
            foreach (KeyValuePair<string, Button> pair in buttonMap) {
                if (CustomInput.GetKeyCode(pair.Key) == pressedKey) {
                    CustomInput.SetMapping(pair.Key, KeyCode.None);
                    SetButtonLabel(pair.Value, KeyCode.None);
                }
            }
        }
        CustomInput.SetMapping(inputName, pressedKey);
    }

 
    /**
     * Helpers to convert key to text
     */
    private void SetButtonLabel(Button button, KeyCode key) {
        // None shows as an empty label rather than its name.
        SetButtonLabel(button, key == KeyCode.None ? string.Empty : key.ToString());
    }
    private void SetButtonLabel(Button button, string text) {
        button.GetComponentInChildren<TextMeshProUGUI>().text = text;
    }

    /**
     * Gets the pressed key
     */
    private KeyCode GetPressedKey() {
        // Checks KeyCode values in enum order and returns the first pressed this frame. With
        // several keys down, the earliest declared wins; None when none match.
        foreach (KeyCode keyCode in System.Enum.GetValues(typeof(KeyCode))) {
            if (Input.GetKeyDown(keyCode)) {
                return keyCode;
            }
        }
        return KeyCode.None;
    }

    /**
     * Gets the active joystick
     */
    private string GetActiveJoystick() {
        // Returns the first axis moved past a 0.2 dead zone, or an empty string when every axis is
        // within it.
        string[] axises = new string[] {
                "X Axis", "Y Axis", "Axis 3", "Axis 4", "Axis 5", "Axis 6", "Axis 7", "Axis 8", "Axis 9", "Axis 10"
        };
        foreach (string axis in axises) {
            if (Mathf.Abs(Input.GetAxis(axis)) > 0.2f) {
                return axis;
            }
        }
        return string.Empty;
    }
}
