/*
 * Moves a networked projectile on every peer. The state-authority peer records a launch in
 * networked properties and bumps a counter. Each peer's FixedUpdate notices the counter rising,
 * flies the object toward the target and plays particles on arrival, then parks the object
 * off-screen for reuse. A static helper loads a projectile prefab from an asset bundle by id.
 */
using Fusion;
using System.IO;
using UnityEngine;

public partial class Projectile : NetworkBehaviour
{
    private bool launched = false;
    private bool hit = false;
    private float projectileSpeed;
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private MeshRenderer model;
    /// <summary>
    /// Incremented once per Launch; each peer compares it with _lastVisibleProjectile to detect a
    /// new shot.
    /// </summary>
    [Networked] private int ProjectileCount { get; set; }
    [Networked] private Vector3 SpawnPosition { get; set; }
    [Networked] private Vector3 TargetPosition { get; set; }
    [Networked] private float ProjectileFloatTime { get; set; }
    private int _lastVisibleProjectile;
    float stoppingDistance = 0.1f;
    public override void Spawned()
    {
        // Starting from the current count stops launches that happened before this peer spawned
        // the object from being replayed.
        _lastVisibleProjectile = ProjectileCount;
    }

    public virtual void FixedUpdate()
    {
        
        if (!launched)
        {
            // This is only checked while idle, so launches made during a flight are picked up
            // after it ends. Several missed launches start a single flight using the latest values
            // and catch the local count up.
            if (ProjectileCount > _lastVisibleProjectile)
            {
                transform.position = SpawnPosition + new Vector3(0, 2, 0);
                targetPos = TargetPosition + new Vector3(0, 2, 0);

                // The speed makes the flight last ProjectileFloatTime: 6 units over 2 seconds
                // gives 3 units per second.
                projectileSpeed = Vector3.Distance(SpawnPosition, TargetPosition) / ProjectileFloatTime;
                targetPos.y = SpawnPosition.y;
                launched = true;
                hit = false;
                _lastVisibleProjectile = ProjectileCount;
            }
        }
        else
        {
            if(hit)
            {
                // Waits for the hit effect to finish before parking the object far away and
                // re-enabling the model, which makes it ready for the next launch.
                if(particles.isStopped)
                {
                    transform.position = new Vector3(-200, -200, -200);
                    launched = false;
                    model.enabled = true;
                }
                return;
            }
            if (Vector3.Distance(transform.position, targetPos) > stoppingDistance)
            {
                Vector3 displacement = (targetPos - transform.position);
                Quaternion rotation = Quaternion.LookRotation(displacement);
                Vector3 direction = displacement.normalized;
                // The step is capped at the remaining distance so the projectile never overshoots
                // targetPos.
                transform.position += (direction * Mathf.Min(projectileSpeed * Time.deltaTime, Vector3.Distance(transform.position, targetPos)));
                transform.rotation = rotation;
            } else
            {
                transform.position = targetPos;
                particles.Play();
                model.enabled = false;
                hit = true;
            }
        }
    }

    public virtual void Launch(Vector3 spawnPosition, Vector3 targetPosition, float projectileFloatTime)
    {
        // Only the state-authority peer writes the networked launch data; other callers do
        // nothing.
        if (!HasStateAuthority)
        {
            return;
        }

        SpawnPosition = spawnPosition;
        TargetPosition = targetPosition;
        ProjectileFloatTime = projectileFloatTime;
        ProjectileCount += 1;
    }

    public static GameObject GetProjectileGameObject(int projectileId)
    {
        switch (projectileId)
        {
            case 1:
                string path = Path.Combine(Application.streamingAssetsPath, "AssetBundles/projectiles/musicianbasic");
                var localBundle = AssetBundle.LoadFromFile(path);
                GameObject[] gameObjects = localBundle.LoadAllAssets<GameObject>();

                // Unload(false) releases the bundle but keeps the assets already loaded from it.
                // Any id other than 1 returns null.
                localBundle.Unload(false);
                return gameObjects[0];
        }
        return null;
    }
}
