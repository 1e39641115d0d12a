/// <summary>
/// Inspector-serializable UnityEvents that pass a code string or a Recipe.
/// </summary>
[System.Serializable]
public class CodeChangeEvent : UnityEngine.Events.UnityEvent<string>
{
}

[System.Serializable]
public class ProcessEvent : UnityEngine.Events.UnityEvent<Recipe>
{
}
