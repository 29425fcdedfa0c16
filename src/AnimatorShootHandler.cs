/*
 * Passes the animator's shoot event to the entity model together with this component's weapon
 * index. When Enabled is false, the event is dropped without any effect.
 */
using UnityEngine;

public class AnimatorShootHandler : MonoBehaviour 
{
    public EntityModel Model;
    public int WeaponIndex;
    public bool Enabled = true;

    #region animator event implementations

    public void AnimatorShoot()
    {
        if(!Enabled)
        {
            return;
        }

        Model.FireAnimatorShootEvent(WeaponIndex);
    }

    #endregion
}
