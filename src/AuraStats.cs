/// <summary>
/// Value type wrapping a single aura id set by its constructor.
/// </summary>
public struct AuraStats
{
    public int AuraId { get; private set; }

    public AuraStats(int auraId)
    {
        AuraId = auraId;
    }
}
