/// <summary>
/// Value type wrapping one encore id, settable only inside the struct.
/// </summary>
public struct EncoreStats
{
    public int EncoreId { get; private set; }

    public EncoreStats(int encoreId)
    {
        EncoreId = encoreId;
    }
}
