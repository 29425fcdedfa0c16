/*
 * MonoBehaviour with an explicit public constructor and public parameterless JumpAttack and Launch
 * methods.
 */
using UnityEngine;
using TrueSync;


public class SamuraiAnimationEventHandler : MonoBehaviour {

    public SamuraiAnimationEventHandler () { }

    public void JumpAttack()
    {
    }

    public void Launch()
    {
    }
}
