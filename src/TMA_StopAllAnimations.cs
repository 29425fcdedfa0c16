/*
 * Tutorial action that fires the "Stop" trigger on every Animator the controller references, then
 * finishes.
 */
using UnityEngine;

public class TMA_StopAllAnimations : TutorialMatchActionBase
{
    #region Override Methods

    public override void Activate()
    {
        base.Activate();
        Controller.Animators.ForEach(x =>
            {
                x.Animator.SetTrigger("Stop");
            });

        MarkActionAsFinished();
    }

    #endregion
}
