/// <summary>
/// Enum class for the color of the highlighted tiles according to their usages
/// </summary>
public enum HighlightType
{
    Ally,
    Enemy,
    Special,
    Selected,
    /// <summary>
    /// Null is not 0: a default HighlightType is Ally, not Null.
    /// </summary>
    Null //same as null
}
