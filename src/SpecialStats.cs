/// <summary>
/// Value type wrapping one special id; outside code can only read it.
/// </summary>
public struct SpecialStats
{
    public int SpecialId { get; private set; }

    public SpecialStats(int specialId)
    {
        SpecialId = specialId;
    }
}
