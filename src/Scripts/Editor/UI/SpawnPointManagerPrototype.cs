/*
 * Generic contract for a spawn point manager whose points are Components marked with the empty
 * ISpawnPointPrototype interface.
 */
using Fusion;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;

public interface ISpawnPointManagerPrototype<T> where T : Component, ISpawnPointPrototype
{
    void CollectSpawnPoints(NetworkRunner runner);

    /// <summary>
    /// skipIfBlocked is true when callers leave it out.
    /// </summary>
    Transform GetNextSpawnPoint(NetworkRunner runner, PlayerRef player, bool skipIfBlocked = true);
}

public interface ISpawnPointPrototype
{
}
