using UnityEngine;

/// <summary>
/// Builds the Title scene as Unity would load it.
/// </summary>
public static class TitleScene
{
    public static void Build()
    {
    }
}
