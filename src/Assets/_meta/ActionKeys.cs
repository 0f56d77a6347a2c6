/// <summary>
/// Enum class for possible action keys
/// </summary>
public enum ActionKeys
{
    /// <summary>
    /// MOVEMENT is 0, the value of an unset ActionKeys.
    /// </summary>
    MOVEMENT,
    ATTACK,
    SPECIAL
}
