// Stand-in for Photon Fusion 1.x NetworkRunner and sessions: one in-process simulation, no wire; not the real Fusion.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fusion.Photon.Realtime;
using Fusion.Sockets;
using UnityEngine;

namespace Fusion
{
    /// <summary>
    /// Fusion also has Shared and AutoHostOrClient modes, which this stub lacks.
    /// </summary>
    public enum GameMode
    {
        Single,
        Server,
        Host,
        Client
    }

    public enum ShutdownReason
    {
        Ok,
        GameNotFound
    }

    public enum SessionLobby
    {
        ClientServer,
        Custom
    }

    public class SessionProperty
    {
        public object PropertyValue { get; private set; }

        public static implicit operator SessionProperty(int value) => new SessionProperty { PropertyValue = value };
    }

    public class SessionInfo
    {
        internal SessionInfo(string name, Dictionary<string, SessionProperty> properties)
        {
            Name = name;
            Properties = new Dictionary<string, SessionProperty>(properties ?? new Dictionary<string, SessionProperty>());
        }

        public string Name { get; }

        public IReadOnlyDictionary<string, SessionProperty> Properties { get; }
    }

    public class StartGameArgs
    {
        public GameMode GameMode;
        public string SessionName;
        public Dictionary<string, SessionProperty> SessionProperties;
        public SceneRef? Scene;
        public NetworkSceneManagerDefault SceneManager;
        public bool DisableClientSessionCreation;
        public NetAddress? Address;
        public NetAddress? CustomPublicAddress;
        public string CustomLobbyName;
        public AppSettings CustomPhotonAppSettings;
    }

    public class StartGameResult
    {
        internal StartGameResult(ShutdownReason reason)
        {
            ShutdownReason = reason;
        }

        public bool Ok => ShutdownReason == ShutdownReason.Ok;

        public ShutdownReason ShutdownReason { get; }
    }

    public class Simulation
    {
        internal Simulation()
        {
        }

        public float DeltaTime => Time.fixedDeltaTime;
    }

    public class HostMigrationToken
    {
    }

    public struct SimulationMessagePtr
    {
    }

    public static class NetworkRunnerCallbackArgs
    {
        public class ConnectRequest
        {
        }
    }

    public interface INetworkRunnerCallbacks
    {
        void OnPlayerJoined(NetworkRunner runner, PlayerRef player);
        void OnPlayerLeft(NetworkRunner runner, PlayerRef player);
        void OnInput(NetworkRunner runner, NetworkInput input);
        void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input);
        void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason);
        void OnConnectedToServer(NetworkRunner runner);
        void OnDisconnectedFromServer(NetworkRunner runner);
        void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token);
        void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason);
        void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message);
        void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList);
        void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data);
        void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken);
        void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data);
        void OnSceneLoadDone(NetworkRunner runner);
        void OnSceneLoadStart(NetworkRunner runner);
    }

    public class NetworkSceneManagerDefault : MonoBehaviour
    {
        // Loads the scene (unless it is already the active one) and spawns its NetworkObjects.
        internal void Load(NetworkRunner runner, int buildIndex)
        {
            runner.Raise(c => c.OnSceneLoadStart(runner));
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != buildIndex)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(buildIndex);
            }
            runner.SpawnSceneObjects();
            runner.Raise(c => c.OnSceneLoadDone(runner));
        }
    }

    public class NetworkRunner : MonoBehaviour
    {
        private static readonly List<Session> Sessions = new List<Session>();
        private readonly List<INetworkRunnerCallbacks> callbacks = new List<INetworkRunnerCallbacks>();
        private StartGameArgs pendingArgs;
        private TaskCompletionSource<StartGameResult> pendingResult;
        private NetworkSceneManagerDefault sceneManager;
        private Session session;
        private GameMode mode;
        private PlayerRef player;

        public delegate void OnBeforeSpawned(NetworkRunner runner, NetworkObject obj);

        public bool ProvideInput { get; set; }

        public bool IsShutdown { get; private set; }

        // The server runner answers the player of this process (its own as Host/Single, else the local client's).
        public PlayerRef LocalPlayer => session == null ? PlayerRef.None : mode == GameMode.Client ? player : session.LocalPlayer;

        public SessionInfo SessionInfo => session?.Info;

        public Simulation Simulation { get; } = new Simulation();

        internal int Tick => session?.Tick ?? 0;

        private bool IsServer => session != null && session.Server == this;

        public static PlayerRef JoinRemotePlayer()
        {
            Session open = Sessions.LastOrDefault(s => s.Server.mode != GameMode.Single);
            if (open == null)
            {
                return PlayerRef.None;
            }
            PlayerRef joined = open.Join();
            open.Server.Raise(c => c.OnPlayerJoined(open.Server, joined));
            return joined;
        }

        public static void ResetSessions() => Sessions.Clear();

        public void AddCallbacks(INetworkRunnerCallbacks callback) => callbacks.Add(callback);

        public Task<StartGameResult> StartGame(StartGameArgs args)
        {
            DontDestroyOnLoad(gameObject);
            pendingArgs = args;
            pendingResult = new TaskCompletionSource<StartGameResult>();
            return pendingResult.Task;
        }

        /// <summary>
        /// Returns Ok at once and never calls OnSessionListUpdated in this stub, unlike Fusion,
        /// which joins the lobby and then reports its sessions through that callback.
        /// </summary>
        public Task<StartGameResult> JoinSessionLobby(SessionLobby sessionLobby, string lobbyID = null)
        {
            return Task.FromResult(new StartGameResult(ShutdownReason.Ok));
        }

        public void SetActiveScene(SceneRef scene) => sceneManager.Load(this, scene.BuildIndex);

        public NetworkObject Spawn(GameObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null,
            OnBeforeSpawned onBeforeSpawned = null)
        {
            return Spawn(prefab.GetComponent<NetworkObject>(), position, rotation, inputAuthority, onBeforeSpawned);
        }

        public NetworkObject Spawn(NetworkObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null,
            OnBeforeSpawned onBeforeSpawned = null)
        {
            // Any runner may spawn here without an authority check, unlike Fusion, where in server
            // and host modes only the server or host can spawn objects.
            NetworkObject obj = Instantiate(prefab, position ?? Vector3.zero, rotation ?? Quaternion.identity);
            NetworkBehaviour[] behaviours = Attach(obj, inputAuthority ?? PlayerRef.None);
            onBeforeSpawned?.Invoke(this, obj);
            Spawned(behaviours);
            return obj;
        }

        public void Despawn(NetworkObject networkObject)
        {
            Forget(networkObject);
            Destroy(networkObject.gameObject);
        }

        public NetworkObject FindObject(NetworkId networkId) => session.Objects.TryGetValue(networkId, out NetworkObject obj) ? obj : null;

        public void Disconnect(PlayerRef player)
        {
            if (session.LocalClient != null && session.LocalClient.player == player)
            {
                session.LocalClient.Drop();
            }
            else
            {
                Leave(player);
            }
        }

        /// <summary>
        /// Returns nothing, always reports ShutdownReason.Ok and always destroys the runner's
        /// GameObject here. Fusion's Shutdown returns a Task and takes the reason, and whether to
        /// destroy the GameObject, as arguments.
        /// </summary>
        public void Shutdown()
        {
            if (IsShutdown)
            {
                return;
            }
            IsShutdown = true;
            if (IsServer)
            {
                Sessions.Remove(session);
                if (session.LocalClient != null)
                {
                    session.LocalClient.Drop();
                }
            }
            else if (session != null)
            {
                if (session.LocalClient == this)
                {
                    session.LocalClient = null;
                    session.LocalPlayer = PlayerRef.None;
                }
                Leave(player);
            }
            Raise(c => c.OnShutdown(this, ShutdownReason.Ok));
            Destroy(gameObject);
        }

        internal static void Guard(System.Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal void Raise(System.Action<INetworkRunnerCallbacks> call)
        {
            foreach (INetworkRunnerCallbacks callback in callbacks.ToArray())
            {
                if (!(callback is UnityEngine.Object obj) || obj != null)
                {
                    Guard(() => call(callback));
                }
            }
        }

        internal void SpawnSceneObjects()
        {
            List<NetworkBehaviour[]> attached = UnityEngine.Object.FindAllLive<NetworkObject>().Where(o => !o.Id.IsValid)
                .Select(o => Attach(o, PlayerRef.None)).ToList();
            attached.ForEach(Spawned);
        }

        internal void Forget(NetworkObject obj)
        {
            obj.Live = false;
            session.Objects.Remove(obj.Id);
            session.Behaviours.RemoveAll(b => ReferenceEquals(b.Object, obj));
            callbacks.RemoveAll(c => c is NetworkBehaviour b && ReferenceEquals(b.Object, obj));
        }

        // Fusion connects over the network first; here the start is done on the runner's next frame.
        private void Update()
        {
            if (pendingArgs != null)
            {
                StartGameArgs args = pendingArgs;
                pendingArgs = null;
                pendingResult.SetResult(Begin(args));
            }
        }

        // One tick per fixed step, run by the session's server only.
        private void FixedUpdate()
        {
            // Only the server runner steps the simulation here, and it runs every behaviour of the
            // session, client objects included; in Fusion each runner simulates its own copy of
            // the state.
            if (!IsServer || IsShutdown)
            {
                return;
            }
            session.Tick++;
            NetworkBehaviour[] behaviours = session.Behaviours.ToArray();
            foreach (NetworkBehaviour behaviour in behaviours.Where(b => b.Object.Live))
            {
                Guard(behaviour.FixedUpdateNetwork);
            }
            foreach (NetworkBehaviour behaviour in behaviours.Where(b => b.Object.Live))
            {
                behaviour.CheckChanges();
            }
            // Render runs once per tick here, after FixedUpdateNetwork and the change checks,
            // unlike Fusion, which calls it once per rendered frame.
            foreach (NetworkBehaviour behaviour in behaviours.Where(b => b.Object.Live))
            {
                Guard(behaviour.Render);
            }
        }

        private StartGameResult Begin(StartGameArgs args)
        {
            mode = args.GameMode;
            callbacks.AddRange(GetComponentsInChildren<MonoBehaviour>().OfType<INetworkRunnerCallbacks>().Except(callbacks).ToList());
            if (mode == GameMode.Client)
            {
                Dictionary<string, SessionProperty> wanted = args.SessionProperties ?? new Dictionary<string, SessionProperty>();
                session = Sessions.FirstOrDefault(s => s.Server.mode != GameMode.Single && (!string.IsNullOrEmpty(args.SessionName)
                    ? s.Info.Name == args.SessionName
                    : wanted.All(p => s.Info.Properties.TryGetValue(p.Key, out SessionProperty v) && Equals(v.PropertyValue, p.Value.PropertyValue))));
                if (session == null)
                {
                    return new StartGameResult(ShutdownReason.GameNotFound);
                }
                player = session.Join();
                if (ProvideInput)
                {
                    session.LocalClient = this;
                    session.LocalPlayer = player;
                }
                session.Server.Raise(c => c.OnPlayerJoined(session.Server, player));
                return new StartGameResult(ShutdownReason.Ok);
            }
            session = new Session(this, new SessionInfo(string.IsNullOrEmpty(args.SessionName) ? Guid.NewGuid().ToString() : args.SessionName, args.SessionProperties));
            Sessions.Add(session);
            sceneManager = args.SceneManager != null ? args.SceneManager : gameObject.AddComponent<NetworkSceneManagerDefault>();
            if (mode != GameMode.Server)
            {
                player = session.Join();
                session.LocalPlayer = player;
            }
            sceneManager.Load(this, args.Scene?.BuildIndex ?? UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            if (mode != GameMode.Server)
            {
                Raise(c => c.OnPlayerJoined(this, player));
            }
            return new StartGameResult(ShutdownReason.Ok);
        }

        private NetworkBehaviour[] Attach(NetworkObject obj, PlayerRef inputAuthority)
        {
            obj.Id = session.NewId();
            obj.InputAuthority = inputAuthority;
            obj.Runner = this;
            obj.Live = true;
            session.Objects[obj.Id] = obj;
            NetworkBehaviour[] behaviours = obj.GetComponentsInChildren<NetworkBehaviour>(true);
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                behaviour.Object = obj;
                behaviour.Runner = this;
                behaviour.CopyBackingFieldsToState(true);
            }
            return behaviours;
        }

        private void Spawned(NetworkBehaviour[] behaviours)
        {
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                Guard(behaviour.Spawned);
                behaviour.TakeSnapshot();
                session.Behaviours.Add(behaviour);
                if (behaviour is INetworkRunnerCallbacks callback)
                {
                    callbacks.Add(callback);
                }
            }
        }

        private void Leave(PlayerRef left)
        {
            if (Sessions.Contains(session) && session.Players.Remove(left))
            {
                session.Server.Raise(c => c.OnPlayerLeft(session.Server, left));
            }
        }

        // This process's client is disconnected from its session.
        private void Drop()
        {
            Raise(c => c.OnDisconnectedFromServer(this));
            Shutdown();
        }

        private sealed class Session
        {
            public readonly NetworkRunner Server;
            public readonly SessionInfo Info;
            public readonly List<PlayerRef> Players = new List<PlayerRef>();
            public readonly Dictionary<NetworkId, NetworkObject> Objects = new Dictionary<NetworkId, NetworkObject>();
            public readonly List<NetworkBehaviour> Behaviours = new List<NetworkBehaviour>();
            public NetworkRunner LocalClient;
            public PlayerRef LocalPlayer;
            public int Tick;
            private int lastPlayer;
            private uint lastId;

            public Session(NetworkRunner server, SessionInfo info)
            {
                Server = server;
                Info = info;
            }

            public PlayerRef Join()
            {
                PlayerRef joined = ++lastPlayer;
                Players.Add(joined);
                return joined;
            }

            public NetworkId NewId() => new NetworkId { Raw = ++lastId };
        }
    }
}
