/// <summary>
/// Keys of the values kept in PlayerPrefs.
/// </summary>
public static class PlayerPrefsKeys
{
    public const string PlayerNameDefafult = "PlayerName";
    public const string LobbyMaxPlayerDefault = "LobbyMaxPlayerDefault";
    public const string LobbyMaxRoundDefault = "LobbyMaxRoundDefault";
    public const string LobbyTurnTimeLimitDefault = "LobbyTurnTimeLimitDefault";
    public const string MapIdDefault = "MapIdDefault";
}
