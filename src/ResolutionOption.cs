using System.Collections.Generic;

/// <summary>
/// One screen size in the resolution dropdown, with every refresh rate the display offers for it.
/// </summary>
public class ResolutionOption
{
    public int width;
    public int height;
    public List<int> refreshRates;
}
