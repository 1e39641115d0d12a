/*
 * Reads a script of text commands and drives the running game through Host. Run reads lines until
 * the input ends or a quit is requested, and hands each line to Execute. Execute strips any
 * comment, splits off the command word and its argument, and performs the command. Commands that
 * change input or UI advance exactly one frame with Host.Frame; wait hands its number to Host.Run,
 * and screen only prints. UI changes go through Host.Dispatch, and argument and format errors are
 * written to output without stopping the loop.
 */
using System;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// The commands the example reads, one per line: wait, key, hold, release, click, set, hover, goto,
/// mouse and screen ('#' starts a comment).
/// </summary>
public static class Commands
{
    /// <summary>
    /// Both error messages and screen dumps are written here, and it can be replaced to capture
    /// them.
    /// </summary>
    public static TextWriter output = Console.Out;

    public static void Run(TextReader input)
    {
        string line;
        // The quit flag is checked before each read, so no further line is consumed after a quit.
        while (!Host.quitRequested && (line = input.ReadLine()) != null)
        {
            // Only ArgumentException and FormatException, along with their subclasses, are caught
            // and reported; any other exception leaves Run.
            try
            {
                Execute(line);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                output.WriteLine("Error: " + e.Message);
            }
        }
    }

    public static void Execute(string line)
    {
        // For example, "key W # jump" becomes "key W", which gives the command "key" and the
        // argument "W".
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        line = line.Trim();
        // The quit flag is checked again so that a line already read is not run after a quit.
        if (line.Length == 0 || Host.quitRequested) return;
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "wait":
                // The invariant culture makes "0.5" parse the same way in every locale.
                Host.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            // Press, one frame, release, one frame: the game sees the key down for exactly one
            // frame.
            case "key":
                Host.PressKey(Key(arg));
                Host.Frame();
                Host.ReleaseKey(Key(arg));
                Host.Frame();
                break;
            // The key stays down across later commands until a matching release.
            case "hold":
                Host.PressKey(Key(arg));
                Host.Frame();
                break;
            case "release":
                Host.ReleaseKey(Key(arg));
                Host.Frame();
                break;
            case "click":
                Click(Find(arg));
                Host.Frame();
                break;
            case "set":
                // The split is at the last space so that object names may contain spaces. For
                // example, "Volume Slider 0.5" gives the name "Volume Slider" and the value "0.5".
                // With no space at all, Substring(0, -1) throws ArgumentOutOfRangeException, which
                // Run reports as an error.
                int last = arg.LastIndexOf(' ');
                Set(Find(arg.Substring(0, last)), arg.Substring(last + 1));
                Host.Frame();
                break;
            case "hover":
                // The argument "none" passes null, which moves the pointer off every object.
                GameObject over = arg == "none" ? null : Find(arg);
                Host.Dispatch(() => EventSystem.MovePointer(over));
                Host.Frame();
                break;
            case "goto":
                FirstPersonController player = Player();
                // An exact active object name is tried first, then an interactable's label. If
                // neither matches, the throw expression reports it.
                GoTo(player, GameObject.Find(arg) ?? Described(player, arg) ?? throw new ArgumentException("Nothing named " + arg));
                Host.Frame();
                break;
            case "mouse":
                // RemoveEmptyEntries lets repeated spaces separate the two numbers.
                string[] delta = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (delta.Length != 2) throw new ArgumentException("mouse takes DX DY");
                float dx = float.Parse(delta[0], CultureInfo.InvariantCulture);
                float dy = float.Parse(delta[1], CultureInfo.InvariantCulture);
                // The deltas are held for one frame and then zeroed, so the view does not keep
                // turning.
                Host.SetAxis("Mouse X", dx);
                Host.SetAxis("Mouse Y", dy);
                Host.Frame();
                Host.SetAxis("Mouse X", 0f);
                Host.SetAxis("Mouse Y", 0f);
                break;
            case "screen":
                // Prints only and advances no frame.
                Screen();
                break;
            default:
                throw new ArgumentException("Unknown command: " + command);
        }
    }

    private static KeyCode Key(string name)
    {
        // Matching is case-insensitive, so "space" gives KeyCode.Space. An unknown name throws
        // ArgumentException.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    private static GameObject Find(string name)
    {
        // GameObject.Find returns only active objects, so hidden panels cannot be targeted.
        GameObject go = GameObject.Find(name);
        if (go == null) throw new ArgumentException("No active object named " + name);
        return go;
    }

    /// <summary>A click as the event system gives it: what the game throws is logged and play goes on.</summary>
    private static void Click(GameObject go)
    {
        // When an object has both components, the Button is used.
        Button button = go.GetComponent<Button>();
        Toggle toggle = go.GetComponent<Toggle>();
        if (button != null) Host.Dispatch(button.Press);
        else if (toggle != null) Host.Dispatch(toggle.Press);
        else throw new ArgumentException(go.name + " has no Button or Toggle");
    }

    /// <summary>Moves a control as the player would: only one that can be used now.</summary>
    private static void Set(GameObject go, string value)
    {
        Slider slider = go.GetComponent<Slider>();
        Toggle toggle = go.GetComponent<Toggle>();
        Dropdown dropdown = go.GetComponent<Dropdown>();
        // When several are present, the Slider wins over the Toggle and the Toggle over the
        // Dropdown.
        Selectable control = (Selectable)slider ?? (Selectable)toggle ?? dropdown;
        if (control == null) throw new ArgumentException(go.name + " has no Slider, Toggle or Dropdown");
        // A disabled or inactive control is refused, just as the player could not use it.
        if (!control.interactable || !control.isActiveAndEnabled) throw new ArgumentException(go.name + " can't be used now");
        // Values are parsed before dispatch, so a bad number throws before anything changes. A
        // toggle is turned on by "on", "true" or "1" and off by anything else.
        if (slider != null)
        {
            float number = float.Parse(value, CultureInfo.InvariantCulture);
            Host.Dispatch(() => slider.value = number);
        }
        else if (toggle != null) Host.Dispatch(() => toggle.isOn = value == "on" || value == "true" || value == "1");
        else
        {
            // This is the zero-based option index.
            int index = int.Parse(value, CultureInfo.InvariantCulture);
            Host.Dispatch(() => dropdown.value = index);
        }
    }

    private static FirstPersonController Player()
    {
        var player = UnityEngine.Object.FindObjectOfType<FirstPersonController>();
        if (player == null) throw new ArgumentException("No player in this scene");
        return player;
    }

    /// <summary>The nearest interactable the player doesn't carry whose label (as the HUD shows it) is that text.</summary>
    private static GameObject Described(FirstPersonController player, string description)
    {
        // The held item is skipped so that a goto to its label finds another object with that
        // label.
        Interactable carried = player.GetComponentInChildren<Interactor>().GetCarrying();
        GameObject nearest = null;
        foreach (Interactable i in UnityEngine.Object.FindObjectsOfType<Interactable>())
        {
            if (i.description != description || i == carried) continue;
            // The nearest object is chosen by straight-line distance, and on a tie the first one
            // found is kept.
            if (nearest == null || Vector3.Distance(i.transform.position, player.transform.position) < Vector3.Distance(nearest.transform.position, player.transform.position))
            {
                nearest = i.gameObject;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Puts the player a step in front of the target, facing it, as if walking there: on the side
    /// the player comes from, or the nearest side from which nothing hides it.
    /// </summary>
    private static void GoTo(FirstPersonController player, GameObject target)
    {
        Transform body = player.transform;
        Camera cam = player.GetComponentInChildren<Camera>();
        Interactor interactor = cam.GetComponent<Interactor>();
        Interactable interactable = target.GetComponent<Interactable>();
        Vector3 focus = interactable != null ? interactable.GetFocusPoint() : target.transform.position;
        // This is the horizontal direction from the target towards the player. If the player
        // stands right on the focus point, world -z is used instead.
        Vector3 away = body.position - focus;
        away.y = 0f;
        if (away.sqrMagnitude < 1e-6f) away = -Vector3.forward;
        // The step scales with the body's height scale: at a scale of 0.5 the player stands 0.35
        // away.
        float step = 0.7f * body.localScale.y;
        // The eye height is kept so that the line-of-sight tests start where the camera will be.
        float eyeHeight = cam.transform.position.y - body.position.y;
        Vector3 position = focus + away.normalized * step;
        // The eighth try is -180 degrees, directly opposite. If all eight are blocked, the player
        // stands at the first, 0 degree, position.
        for (int i = 0; i < 8; i++)
        {
            // Tries 0, -45, 45, -90, ... degrees around the target.
            float angle = (i + 1) / 2 * 45f * (i % 2 == 0 ? 1f : -1f);
            Vector3 candidate = focus + Quaternion.Euler(0f, angle, 0f) * away.normalized * step;
            Vector3 eye = new Vector3(candidate.x, body.position.y + eyeHeight, candidate.z);
            RaycastHit hit;
            // A candidate is accepted when the ray from its eye towards the focus, reaching 0.5
            // past it on the interaction layers, hits nothing or hits the target or one of its
            // children.
            if (!Physics.Raycast(eye, focus - eye, out hit, Vector3.Distance(eye, focus) + 0.5f, interactor.interactionLayers) || hit.collider.transform.IsChildOf(target.transform))
            {
                position = candidate;
                break;
            }
        }
        // Only x and z change; the body keeps its height.
        body.position = new Vector3(position.x, body.position.y, position.z);
        Vector3 look = focus - cam.transform.position;
        // The body takes only the yaw and the camera takes the pitch. For a focus 1 below the eye
        // and 1 away horizontally, -atan2(-1, 1) gives +45, which looks down.
        body.rotation = Quaternion.LookRotation(new Vector3(look.x, 0f, look.z));
        cam.transform.localRotation = Quaternion.Euler(-Mathf.Atan2(look.y, new Vector2(look.x, look.z).magnitude) * Mathf.Rad2Deg, 0f, 0f);
        // MouseLook re-reads the new rotations so that later mouse input starts from them.
        player.GetMouseLook().Init(body, cam.transform);

        // What the player carries comes along.
        Interactable carried = interactor.GetCarrying();
        if (carried != null)
        {
            // The carried object goes to the interaction target plus its carry offset, turned into
            // the camera's frame.
            carried.transform.position = interactor.interactionTarget.position + cam.transform.TransformDirection(carried.carryOffset);
        }
    }

    private static void Screen()
    {
        foreach (GameObject go in Host.SceneObjects())
        {
            // Objects inactive in the hierarchy are skipped, and each Text and TextMeshPro text
            // prints as "name: text".
            if (!go.activeInHierarchy) continue;
            foreach (Text t in go.GetComponents<Text>()) output.WriteLine(go.name + ": " + t.text);
            foreach (TextMeshProUGUI t in go.GetComponents<TextMeshProUGUI>()) output.WriteLine(go.name + ": " + t.text);
        }
    }
}
