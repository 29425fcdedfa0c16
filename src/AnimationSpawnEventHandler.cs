/*
 * Relays the animator's SpawnUnit event to the assigned spawn-units behaviour, which must be set
 * before the event fires.
 */
using UnityEngine;

public class AnimationSpawnEventHandler : MonoBehaviour 
{
    public EntityControlBehaviour_SpawnUnits SpawnUnitsBehaviour;


    #region animator event implementations

    public void SpawnUnit()
    {
        SpawnUnitsBehaviour.HandleAnimationEventReceived();
    }

    #endregion
}
