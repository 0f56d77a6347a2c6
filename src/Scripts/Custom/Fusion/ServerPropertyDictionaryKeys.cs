/// <summary>
/// Keys of the session properties a dedicated server announces.
/// </summary>
public static class ServerPropertyDictionaryKeys
{
    // 0 = idle (waiting for players), which is what clients ask for
    public const string ServerIdleStatus = "ServerIdleStatus";
}
