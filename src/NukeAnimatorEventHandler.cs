/*
 * Lets an animation event call DealDamage on the linked nuke handler.
 */
using UnityEngine;

public class NukeAnimatorEventHandler : MonoBehaviour
{
    public EntityControlBehaviour_NukeHandler NukeHandler;

    public void DealNukeDamage()
    {
        NukeHandler.DealDamage();
    }
}
