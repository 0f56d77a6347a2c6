// The dedicated server's scenes: its boot scene, the staging scene (6) and the gameplay scene it switches to.
using Fusion;
using UnityEngine;
using UnityEngine.SceneManagement;
using static UnityPlayer;

public static class ServerScenes
{
    /// <summary>
    /// Build index of the server's boot scene. Gameplay (7) is the index the gameplay build is
    /// registered under.
    /// </summary>
    public const int Boot = 8;
    public const int Gameplay = 7;

    public static void Register()
    {
        SceneManager.RegisterScene("serverBoot", Boot, ServerBoot);
        SceneManager.RegisterScene("staging", 6, Staging);
        SceneManager.RegisterScene("gameplay", Gameplay, GameplayScene.Build);
    }

    /// <summary>
    /// The runner prefab's NetworkRunner is given to FusionServerController, and nothing else is
    /// placed in the boot scene.
    /// </summary>
    private static void ServerBoot()
    {
        GameObject runner = PlayerLoop.AsPrefab(Node("ServerRunner"));
        runner.AddComponent<NetworkRunner>();
        GameObject server = Root("FusionServerController");
        Set(server.AddComponent<FusionServerController>(), "serverNetworkRunner", runner.GetComponent<NetworkRunner>());
        server.SetActive(true);
    }

    /// <summary>
    /// The staging controller carries a NetworkObject of its own.
    /// </summary>
    private static void Staging()
    {
        GameObject staging = Root("FusionStagingServerController");
        staging.AddComponent<NetworkObject>();
        staging.AddComponent<FusionStagingServerController>();
        staging.SetActive(true);
    }
}
