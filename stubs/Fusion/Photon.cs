// Stand-in for Photon Fusion 1.x Fusion.Sockets and Fusion.Photon.Realtime settings types; not the real Fusion or Photon.
namespace Fusion.Sockets
{
    public struct NetAddress
    {
        private string ip;
        private ushort port;

        public static NetAddress Any(ushort port = 0) => new NetAddress { ip = "0.0.0.0", port = port };

        public static NetAddress CreateFromIpPort(string ip, ushort port) => new NetAddress { ip = ip, port = port };

        public override string ToString() => ip + ":" + port;
    }

    public enum NetConnectFailedReason
    {
        Timeout,
        ServerFull,
        ServerRefused
    }
}

namespace Fusion.Photon.Realtime
{
    public class AppSettings
    {
        public string FixedRegion;

        public AppSettings GetCopy() => (AppSettings)MemberwiseClone();
    }

    public class PhotonAppSettings
    {
        public static PhotonAppSettings Instance { get; } = new PhotonAppSettings();

        public AppSettings AppSettings = new AppSettings();
    }
}
