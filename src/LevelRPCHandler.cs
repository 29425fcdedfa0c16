/*
 * Broadcasts the creation of a unit spawner entity to every client through a Photon RPC.
 */
using System.Linq;
using UnityEngine;
using Warzone;
using TrueSync;

public class LevelRPCHandler : Photon.PunBehaviour
{
    public void SyncCreateUnitSpawnerEntity(string entityId, PlayerSlot slot, Vector3 pos, int unitLevel, int viewId, int minionMasterId = -1)
    {
        // PhotonTargets.All runs the RPC on the calling client as well as on the others;
        // minionMasterId defaults to -1 when not given.
        photonView.RPC("RPCSyncCreateUnitSpawnerEntity", PhotonTargets.All, entityId, slot, pos, unitLevel, viewId, minionMasterId);
    }

    [PunRPC]
    public void RPCSyncCreateUnitSpawnerEntity(string entityId, PlayerSlot slot, Vector3 pos, int unitLevel, int viewId, int minionMasterId)
    {
    }
}
