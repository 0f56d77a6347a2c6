/// <summary>
/// Value type wrapping one entry id; the Paparazzi cards set it to 1.
/// </summary>
public struct EntryStats
{
    public int EntryId { get; private set; }

    public EntryStats(int entryId)
    {
        EntryId = entryId;
    }
}
