/// <summary>
/// One player of the staging player list (see FusionStagingServerController).
/// </summary>
public class PlayerInfo
{
    public string PlayerName { get; set; }
    public Role PlayerRole { get; set; }

    public PlayerInfo(string playerName, Role playerRole)
    {
        PlayerName = playerName;
        PlayerRole = playerRole;
    }
}
