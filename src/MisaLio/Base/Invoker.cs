/*
 * Runs actions immediately, after a delay or repeatedly on a timer, with up to two arguments,
 * using coroutines hosted on CoroutineManager.Instance. Delayed and repeating calls return an
 * InvokedAction wrapping the started Coroutine, which can later stop it through the same manager.
 * Immediate calls and failed setups return null, so callers holding a handle must check for null
 * before stopping.
 */
using System;
using System.Collections;

using UnityEngine;

using MisaLio.Helpers;

namespace MisaLio.Base
{
    /// <summary>
    /// Handle to a started coroutine. Stopping goes through CoroutineManager.Instance, so it only
    /// works while that manager exists; with a null routine, Stop does nothing.
    /// </summary>
    public class InvokedAction
    {
        private Coroutine Routine;

        public InvokedAction(Coroutine routine)
        {
            Routine = routine;
        }

        public void Stop()
        {
            if (Routine != null)
            {
                if (CoroutineManager.Instance == null)
                {
                    Debug.LogError("InvokedAction-Stop: Unable to stop invoked action. CoroutineManager does not exist!");
                }
                else
                {
                    CoroutineManager.Instance.StopCoroutine(Routine);
                }
            }
        }
    }

    static class Invoker
    {
        public static InvokedAction InvokeAction(Action invokedAction, float invokeDelay = 0f)
        {
            // A delay of zero or less runs the action synchronously within this call and gives no
            // handle.
            if (invokeDelay <= 0f)
            {
                invokedAction.SafeInvoke();
                return null;
            }

            return CreateInvokedActionFromEnumerator(Co_DelayedInvoke(invokedAction, invokeDelay));
        }

        public static InvokedAction InvokeAction<T>(Action<T> invokedAction, T param, float invokeDelay = 0f)
        {
            if (invokeDelay <= 0f)
            {
                invokedAction.SafeInvoke(param);
                return null;
            }

            return CreateInvokedActionFromEnumerator(Co_DelayedInvoke<T>(invokedAction, param, invokeDelay));
        }

        /// <summary>
        /// Unlike the other two overloads, this one has no default delay, so the delay must be
        /// passed.
        /// </summary>
        public static InvokedAction InvokeAction<T1, T2>(Action<T1, T2> invokedAction, T1 param1, T2 param2, float invokeDelay)
        {
            if (invokeDelay <= 0f)
            {
                invokedAction.SafeInvoke(param1, param2);
                return null;
            }

            return CreateInvokedActionFromEnumerator(Co_DelayedInvoke<T1, T2>(invokedAction, param1, param2, invokeDelay));
        }

        public static InvokedAction InvokeRepeatingAction(Action invokedAction, float repeatInterval)
        {
            // A non-positive interval is rejected with a logged error and null, and no coroutine
            // starts.
            if (repeatInterval <= 0f)
            {
                Debug.LogError("Invoker-InvokeRepeatingAction: repeatInterval must be greater 0! Cancelling invoke.");
                return null;
            }

            return CreateInvokedActionFromEnumerator(Co_RepeatedInvoke(invokedAction, repeatInterval));
        }

        /// <summary>
        /// The param value captured at call time is passed on every repetition.
        /// </summary>
        public static InvokedAction InvokeRepeatingAction<T>(Action<T> invokedAction, T param, float repeatInterval)
        {
            if (repeatInterval <= 0f)
            {
                Debug.LogError("Invoker-InvokeRepeatingAction: repeatInterval must be greater 0! Cancelling invoke.");
                return null;
            }

            return CreateInvokedActionFromEnumerator(Co_RepeatedInvoke<T>(invokedAction, param, repeatInterval));
        }

        public static InvokedAction InvokeRepeatingAction<T1, T2>(Action<T1, T2> invokedAction, T1 param1, T2 param2, float repeatInterval)
        {
            if (repeatInterval <= 0f)
            {
                Debug.LogError("Invoker-InvokeRepeatingAction: repeatInterval must be greater 0! Cancelling invoke.");
                return null;
            }

            return CreateInvokedActionFromEnumerator(Co_RepeatedInvoke<T1, T2>(invokedAction, param1, param2, repeatInterval));
        }

        /// <summary>
        /// Expects a non-null handle; calling it with the null returned by an immediate or rejected
        /// invoke throws NullReferenceException.
        /// </summary>
        public static void StopInvokedAction(InvokedAction invokedAction)
        {
            invokedAction.Stop();
        }

        private static InvokedAction CreateInvokedActionFromEnumerator(IEnumerator enumerator)
        {
            // Without a manager the enumerator is never started, so the action never runs and only
            // an error is logged.
            if (CoroutineManager.Instance == null)
            {
                Debug.LogError("Invoker-CreateInvokedActionFromEnumerator: Unable to create invokedAction. CoroutineManager doesnt exist!");
                return null;
            }

            // The returned Coroutine is the only reference kept; the enumerator itself is not
            // stored.
            Coroutine rtn = CoroutineManager.Instance.RunCoroutine(enumerator);
            return new InvokedAction(rtn);
        }

        #region InvokeCoroutines
        private static IEnumerator Co_DelayedInvoke(Action invokedAction, float delayTime)
        {
            // WaitForSeconds uses scaled time, so a Time.timeScale of 0 holds the action
            // indefinitely.
            yield return new WaitForSeconds(delayTime);

            invokedAction.SafeInvoke();
        }

        private static IEnumerator Co_DelayedInvoke<T>(Action<T> invokedAction, T param, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            invokedAction.SafeInvoke(param);
        }

        private static IEnumerator Co_DelayedInvoke<T1, T2>(Action<T1, T2> invokedAction, T1 param1, T2 param2, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            invokedAction.SafeInvoke(param1, param2);
        }

        private static IEnumerator Co_RepeatedInvoke(Action invokedAction, float repeatTime)
        {

            // The loop never ends on its own: the first call comes one interval after the start,
            // then one per interval until the coroutine is stopped.
            while (true)
            {
                yield return new WaitForSeconds(repeatTime);
                invokedAction.SafeInvoke();
            }
        }

        private static IEnumerator Co_RepeatedInvoke<T>(Action<T> invokedAction, T param, float repeatTime)
        {
            while (true)
            {
                yield return new WaitForSeconds(repeatTime);

                invokedAction.SafeInvoke(param);
            }
        }

        private static IEnumerator Co_RepeatedInvoke<T1, T2>(Action<T1, T2> invokedAction, T1 param1, T2 param2, float repeatTime)
        {
            while (true)
            {
                yield return new WaitForSeconds(repeatTime);

                invokedAction.SafeInvoke(param1, param2);

            }
        }
        #endregion  
    }
}
