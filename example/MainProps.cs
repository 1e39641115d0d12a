using UnityEngine;

/// <summary>
/// The Main scene's furniture: containers, locks and keys, physics and rendering pieces.
/// </summary>
public static class MainProps
{
    public static void Build()
    {
    }
}
