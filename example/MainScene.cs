using UnityEngine;

/// <summary>
/// Builds the Main scene as Unity would load it.
/// </summary>
public static class MainScene
{
    public static void Build()
    {
        // Built last: they find the level's objects built above.
        SandboxOverlay.Build();
        MainProps.Build();
    }
}
