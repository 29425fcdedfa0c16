// Stand-in for Photon PUN classic (outside library): the Photon behaviours, PhotonView with loopback RPCs, and the debug GUI components.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }

    /// <summary>PhotonNetwork calls these by name, on the frame after the operation that caused them.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }
    }
}

public class PhotonView : MonoBehaviour
{
    /// <summary>
    /// A plain property in this stub: setting it registers nothing, unlike PUN, where setting the
    /// ID registers the view with the networking peer.
    /// </summary>
    public int viewID { get; set; }

    /// <summary>
    /// Loopback: no other client exists, so every target is this client, and the [PunRPC] method
    /// runs at once on each component of this object that has it.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        object[] args = parameters ?? new object[] { null };
        int called = 0;
        foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
        {
            MethodInfo method = FindRpc(behaviour.GetType(), methodName, args);
            if (method == null)
            {
                continue;
            }
            called++;
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
        if (called == 0)
        {
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName
                + "\" marked with the [PunRPC] attribute that takes " + args.Length + " parameter(s).");
        }
    }

    static MethodInfo FindRpc(Type type, string name, object[] args)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name || !m.IsDefined(typeof(PunRPC), true))
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == args.Length && ps.Select((p, i) => args[i] == null
                    ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok))
                {
                    return m;
                }
            }
        }
        return null;
    }
}

/// <summary>
/// Empty in this stub, so nothing is drawn, unlike PUN's lag simulation window drawn through OnGUI.
/// </summary>
public class PhotonLagSimulationGui : MonoBehaviour
{
}

/// <summary>
/// Empty in this stub, so no window appears, unlike PUN's traffic statistics window drawn through
/// OnGUI.
/// </summary>
public class PhotonStatsGui : MonoBehaviour
{
}
