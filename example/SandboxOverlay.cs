using UnityEngine;

/// <summary>
/// The Main scene's sandbox panel with its SandboxController.
/// </summary>
public static class SandboxOverlay
{
    public static void Build()
    {
    }
}
