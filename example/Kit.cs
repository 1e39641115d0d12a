using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the Unity editor does when a scene is made: objects with their components, UI controls with
/// their labels, inspector-wired listeners (added after the saved value is set, so loading fires
/// nothing) and blank placeholder assets.
/// </summary>
public static class Kit
{
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] components)
    {
        GameObject go = Obj(name, parent, components);
        go.transform.position = position;
        return go;
    }

    public static GameObject Panel(string name, Transform parent)
    {
        return Obj(name, parent, typeof(RectTransform));
    }

    public static Text Text(string name, Transform parent, string text)
    {
        var t = Obj(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = text;
        t.font = new Font("Arial");
        return t;
    }

    public static TextMeshProUGUI Tmp(string name, Transform parent, string text)
    {
        var t = Obj(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent)
    {
        return Obj(name, parent, typeof(Image)).GetComponent<Image>();
    }

    /// <summary>A button with a TextMeshPro child named "Label".</summary>
    public static Button Button(string name, Transform parent, string label, UnityAction onClick)
    {
        var b = Obj(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        Tmp("Label", b.transform, label);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>A toggle with a Text child named "Label".</summary>
    public static Toggle Toggle(string name, Transform parent, string label, bool isOn, UnityAction<bool> onChange)
    {
        var t = Obj(name, parent, typeof(Toggle)).GetComponent<Toggle>();
        Text("Label", t.transform, label);
        t.isOn = isOn;
        if (onChange != null) t.onValueChanged.AddListener(onChange);
        return t;
    }

    /// <summary>A slider with a TextMeshPro child named "Label" (empty unless given).</summary>
    public static Slider Slider(string name, Transform parent, float min, float max, float value, bool wholeNumbers, UnityAction<float> onChange, string label = "")
    {
        var s = Obj(name, parent, typeof(Slider)).GetComponent<Slider>();
        Tmp("Label", s.transform, label);
        s.wholeNumbers = wholeNumbers;
        s.minValue = min;
        s.maxValue = max;
        s.value = value;
        if (onChange != null) s.onValueChanged.AddListener(onChange);
        return s;
    }

    /// <summary>A dropdown with a caption Text child named "Label" and its options.</summary>
    public static Dropdown Dropdown(string name, Transform parent, UnityAction<int> onChange, params string[] options)
    {
        var d = Obj(name, parent, typeof(Dropdown)).GetComponent<Dropdown>();
        d.captionText = Text("Label", d.transform, string.Empty);
        d.AddOptions(new List<string>(options));
        if (onChange != null) d.onValueChanged.AddListener(onChange);
        return d;
    }

    public static T Asset<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>A blank placeholder picture.</summary>
    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name, texture = new Texture2D(1, 1) };
    }

    /// <summary>A silent placeholder sound.</summary>
    public static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    public static Material Material(string name, Color color)
    {
        var m = new Material(Shader.Find("Standard")) { name = name };
        m.color = color;
        return m;
    }

    /// <summary>Turns a built hierarchy into a prefab asset: it leaves the scene and gets no messages.</summary>
    public static GameObject Prefab(GameObject go)
    {
        return Host.MarkAsset(go);
    }
}
