/*
 * Singleton that opens the default Realm in Start and caches every Map in a list. Each add, update
 * or delete commits in a Realm write transaction. After each one, the cache is rebuilt and
 * OnRefresh fires with the kind of change and the map id. The Task methods finish before they
 * return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Realms;
using UnityEngine;

/// <summary>
/// Keeps the maps in Realm. One instance lives across scene loads; the list is loaded at start.
/// </summary>
public class MongoMapApi : MonoBehaviour
{
    public static MongoMapApi Instance { get; private set; }

    public event EventHandler<MapCrud> OnRefresh;

    private Realm realm;
    private List<Map> maps;

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.Log("More that one MongoMapApi, deleting this duplicate");
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        realm = Realm.GetInstance();
        // Until Start runs, maps is null, and GetMaps returns null.
        maps = realm.All<Map>().ToList();
        Debug.Log($"Loaded {maps.Count} maps");
    }

    public List<Map> GetMaps() => maps;

    public Task WriteToMapsCollection(Map map)
    {
        realm.Write(() => realm.Add(map));
        Refresh(Action.ADD, map.Id.ToString());
        return Task.CompletedTask;
    }

    public Task UpdateToMapsCollection(Map map)
    {
        // Passing true makes Add replace an existing object with the same primary key instead of
        // failing.
        realm.Write(() => realm.Add(map, true));
        Refresh(Action.UPDATE, map.Id.ToString());
        return Task.CompletedTask;
    }

    public Task DeleteFomMapsCollection(Map map)
    {
        // The id is read before Remove, because a removed Realm object can no longer be read.
        string mapId = map.Id.ToString();
        realm.Write(() => realm.Remove(map));
        Refresh(Action.DELETE, mapId);
        return Task.CompletedTask;
    }

    private void Refresh(Action action, string mapId)
    {
        // Builds a fresh list each time, so lists handed out earlier by GetMaps keep their old
        // contents.
        maps = realm.All<Map>().ToList();
        OnRefresh?.Invoke(this, new MapCrud(action, mapId));
    }
}
