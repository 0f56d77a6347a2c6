/// <summary>
/// Global match settings; the ints default to zero and mapId to null.
/// </summary>
public static class GameMetadata
{
    public static int maxPlayers;
    public static int maxRound;
    public static int turnTimeLimit;
    public static string mapId;
}
