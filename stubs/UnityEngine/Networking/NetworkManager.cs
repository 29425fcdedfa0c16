// Stand-in for the engine's old UNET high-level networking (outside library): the manager hooks AlmeliaNetworkManager overrides, plain.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
    }

    public class NetworkClient
    {
    }

    // Nothing starts a host, server or client in-process, so the hooks run only when something calls them.
    public class NetworkManager : MonoBehaviour
    {
        public List<GameObject> spawnPrefabs = new List<GameObject>();

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
        }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
        }

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
        }

        public virtual void OnStartClient(NetworkClient client)
        {
        }

        public virtual void OnStopClient()
        {
        }

        public virtual void OnStartHost()
        {
        }

        public virtual void OnStopHost()
        {
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStopServer()
        {
        }
    }
}
