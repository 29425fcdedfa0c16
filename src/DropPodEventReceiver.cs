/*
 * Forwards each spawnTrooper call to Handler.SpawnTrooper, passing this receiver's DropPodIndex.
 */
using UnityEngine;

public class DropPodEventReceiver : MonoBehaviour
{
    public EntityControlBehaviour_DropPodHandler Handler;

    public int DropPodIndex;

    public void spawnTrooper()
    {
        Handler.SpawnTrooper(DropPodIndex);
    }
}
