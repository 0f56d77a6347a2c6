/// <summary>
/// Enum class for the kind of object occupies the grid
/// </summary>
public enum GridOccupant
{
    /// <summary>
    /// EMPTY is 0, so a default GridOccupant means an unoccupied tile.
    /// </summary>
    EMPTY, //0
    CHARACTER, //1
    WALL, //2
    PLAYER //3
}
