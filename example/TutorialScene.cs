using UnityEngine;

/// <summary>
/// Builds the Tutorial scene as Unity would load it.
/// </summary>
public static class TutorialScene
{
    public static void Build()
    {
    }
}
