/*
 * Registers level entity prefabs with Unity's networking layer and serves as the scene's network
 * manager singleton. Awake publishes Instance and clears the static IsSinglePlayer flag, which
 * starts as true. CopyEntityPool must run after Level.Instance has its pool and before GetPrefab,
 * because GetPrefab resolves a unit name through that pool and then finds the registered spawn
 * prefab by name. The lifecycle overrides call the base handler first and then log.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AlmeliaNetworkManager : NetworkManager
{
    public static AlmeliaNetworkManager Instance
    {
        get; private set;
    }

    public Dictionary<string, GameObject> EntityPool;
    /// <summary>
    /// Starts true and is only set to false when a manager instance wakes, so code that runs with
    /// no network manager in the scene sees single-player.
    /// </summary>
    public static bool IsSinglePlayer = true;

    void Awake()
    {
        IsSinglePlayer = false;
        Instance = this;
    }

    /// <summary>
    /// Shares the level's dictionary rather than building a new one. Every value is appended to
    /// spawnPrefabs, so each call adds the whole set again.
    /// </summary>
    public void CopyEntityPool()
    {
        EntityPool = Level.Instance.EntityPool;
        foreach (var i in EntityPool.Values)
        {
            spawnPrefabs.Add(i);
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// Throws KeyNotFoundException if unitName is not in the pool. Otherwise it returns the first
    /// registered spawn prefab whose name matches the pool entry's name, or null if CopyEntityPool
    /// has not added it.
    /// </summary>
    public GameObject GetPrefab(string unitName)
    {
        GameObject prefab = EntityPool[unitName];
        return spawnPrefabs.Find(y => y.name == prefab.name);
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        base.OnServerAddPlayer(conn, playerControllerId);
        UnityEngine.Debug.Log("OnServerAddPlayer");
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        base.OnClientConnect(conn);
        UnityEngine.Debug.Log("OnClientConnect");
    }

    public override void OnClientSceneChanged(NetworkConnection conn)
    {
        base.OnClientSceneChanged(conn);
    }

    public override void OnStartClient(NetworkClient client)
    {
        base.OnStartClient(client);
        UnityEngine.Debug.Log("OnStartClient");
    }

    public override void OnStopClient()
    {
        base.OnStopClient();
        UnityEngine.Debug.Log("OnStopClient");
    }

    public override void OnStartHost()
    {
        base.OnStartHost();
        UnityEngine.Debug.Log("OnStartHost");
    }

    public override void OnStopHost()
    {
        base.OnStopHost();
        UnityEngine.Debug.Log("OnStopHost");
    }

    public override void OnStartServer()
    {
        base.OnStartServer();
        UnityEngine.Debug.Log("OnStartServer");
    }

    public override void OnStopServer()
    {
        base.OnStopServer();
        UnityEngine.Debug.Log("OnStopServer");
    }

}
