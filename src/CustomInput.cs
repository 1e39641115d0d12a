/*
 * Maps button names to KeyCodes in one shared static dictionary, and evaluates named axes from
 * those buttons plus an optional joystick axis. SetMapping and SetAxises fill the static state.
 * GetButton, GetButtonDown and GetButtonUp resolve a name through GetKeyCode. GetAxis finds an
 * axis by name and calls its Evaluate, which reads its own buttons back through GetButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomInput
{
    [Serializable]
    public class Axis
    {
        public string name;
        public string negativeButton;
        public string positiveButton;
        public string joystickAxis;
        public bool invertJoystick;
        private float value;
        public float gravity = 7;

        /// <summary>
        /// Eases the button value toward +1, 0 or -1 by gravity units per second. For example, with
        /// gravity 7 and a 0.05 s frame, holding only the positive button moves the value from 0 to
        /// 0.35. The joystick reading wins only when its magnitude is larger, and only that reading
        /// is inverted.
        /// </summary>
        public float Evaluate()
        {
            float neg = CustomInput.GetButton(this.negativeButton) ? 1 : 0;
            float pos = CustomInput.GetButton(this.positiveButton) ? 1 : 0;
            this.value = Mathf.Clamp(Mathf.MoveTowards(this.value,
                pos - neg, this.gravity * Time.deltaTime), -1, 1);
            var j = !string.IsNullOrEmpty(this.joystickAxis) ? Input.GetAxis(this.joystickAxis) : 0;
            var inv = this.invertJoystick ? -1 : 1;
            return (Mathf.Abs(j) > Mathf.Abs(this.value)) ? inv * j : this.value;
        }
    }

    static Axis[] axises;
    static Dictionary<string, KeyCode> mapping;

    public static void SetAxises(Axis[] axises)
    {
        CustomInput.axises = axises;
    }

    public static void SetMapping(string name, KeyCode key)
    {
        // Created lazily so that GetKeyCode works before any mapping exists; a repeated name
        // overwrites the earlier key.
        if (mapping == null)
            mapping = new Dictionary<string, KeyCode>();

        mapping[name] = key;
    }

    public static bool GetButton(string name)
    {
        return Input.anyKey && Input.GetKey(GetKeyCode(name));
    }

    public static bool GetButtonDown(string name)
    {
        return Input.anyKeyDown && Input.GetKeyDown(GetKeyCode(name));
    }

    public static bool GetButtonUp(string name)
    {
        return Input.GetKeyUp(GetKeyCode(name));
    }

    /// <summary>
    /// Names that were never mapped yield KeyCode.None.
    /// </summary>
    public static KeyCode GetKeyCode(string name)
    {
        if (mapping != null && mapping.ContainsKey(name))
            return mapping[name];
        return KeyCode.None;
    }

    public static float GetAxis(string name)
    {
        // Only the first axis with a matching name is evaluated, and no match returns 0. Each call
        // advances that axis's eased value by one frame's step.
        foreach (Axis axis in axises)
        {
            if (axis.name == name)
                return axis.Evaluate();        
        }
        return 0.0f;
    }

    public static Dictionary<string, KeyCode> GetMapping()
    {
        return mapping;
    }
}
