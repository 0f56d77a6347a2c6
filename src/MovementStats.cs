/// <summary>
/// Value type pairing a movement id with a movement range, both fixed by its constructor.
/// </summary>
public struct MovementStats
{
    public int MovementId { get; private set; }
    public int MovementRange { get; private set; }

    public MovementStats(int movementId, int movementRange)
    {
        this.MovementId = movementId;
        this.MovementRange = movementRange;
    }
}
