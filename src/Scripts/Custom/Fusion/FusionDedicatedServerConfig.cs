/// <summary>
/// The dedicated server's settings, read from its command line:
/// -session NAME -port N -lobby NAME -region CODE -publicip IP -publicport N
/// </summary>
public class FusionDedicatedServerConfig
{
    public string SessionName { get; private set; }
    /// <summary>
    /// Kept when -port is absent or fails the ushort parse, e.g. "-port 70000".
    /// </summary>
    public ushort Port { get; private set; } = 27015;
    public string Lobby { get; private set; }
    public string Region { get; private set; }
    public string PublicIP { get; private set; }
    public ushort PublicPort { get; private set; }

    /// <summary>
    /// Every flag is optional; a missing one leaves its string property null or its port at the
    /// default. Values are not checked beyond the ushort parse.
    /// </summary>
    public static FusionDedicatedServerConfig Resolve()
    {
        FusionDedicatedServerConfig config = new FusionDedicatedServerConfig();

        if (CommandLineUtils.TryGetArg("-session", out string sessionName))
        {
            config.SessionName = sessionName;
        }
        // A value that is not a ushort is ignored without any message.
        if (CommandLineUtils.TryGetArg("-port", out string port) && ushort.TryParse(port, out ushort portValue))
        {
            config.Port = portValue;
        }
        if (CommandLineUtils.TryGetArg("-lobby", out string lobby))
        {
            config.Lobby = lobby;
        }
        if (CommandLineUtils.TryGetArg("-region", out string region))
        {
            config.Region = region;
        }
        if (CommandLineUtils.TryGetArg("-publicip", out string publicIP))
        {
            config.PublicIP = publicIP;
        }
        if (CommandLineUtils.TryGetArg("-publicport", out string publicPort) && ushort.TryParse(publicPort, out ushort publicPortValue))
        {
            // PublicPort stays 0 when the flag is absent or invalid.
            config.PublicPort = publicPortValue;
        }

        return config;
    }

    public override string ToString()
    {
        // Null strings print as empty text here.
        return $"[FusionDedicatedServerConfig] Session: {SessionName}, Port: {Port}, Lobby: {Lobby}, Region: {Region}, PublicIP: {PublicIP}, PublicPort: {PublicPort}";
    }
}
