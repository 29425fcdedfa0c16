/*
 * Exposes a SpawnDrone method for the animator to call, next to a minion controller reference.
 */
using UnityEngine;

public class AnimatorDroneSpawnHandler : MonoBehaviour 
{
    public EntityControlBehaviour_MinionControl MinionController;


    #region animator event implementations

    public void SpawnDrone()
    {
    }

    #endregion
}
