/*
 * Tutorial action that stays unfinished for a set number of seconds, using a coroutine run by the
 * shared CoroutineManager.
 */
using UnityEngine;
using System.Collections;
using MisaLio.Base;

public class TMA_WaitForSeconds : TutorialMatchActionBase
{
    #region Properties

    public float WaitAmount_f
    {
        get;
        set;
    }
    #endregion

    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);
        WaitAmount_f = mapping.GetFloatAt(0);
    }

    public override void Activate()
    {
        base.Activate();
        // Activate returns at once; Finished becomes true only after the coroutine's wait ends.
        CoroutineManager.Instance.RunCoroutine(Co_WaitForSecondsBeforeFinishingAction(WaitAmount_f));
    }

    private IEnumerator Co_WaitForSecondsBeforeFinishingAction(float waitAmount)
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 keeps the action open.
        yield return new WaitForSeconds(waitAmount);
        MarkActionAsFinished();
    }

    #endregion
}
