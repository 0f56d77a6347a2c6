/// <summary>
/// This enum is used to determine the type of BuffApplier
/// </summary>
public enum BuffApplier
{
    /// <summary>
    /// Normal is 0, so an unassigned BuffApplier reads as Normal.
    /// </summary>
    Normal,
    Aura,
    Secret
}
