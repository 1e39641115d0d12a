/// <summary>
/// Units the ruler HUD labels its markers in.
/// </summary>
public enum UnitOfMeasure
{
    Metric,
    Imperial
}
