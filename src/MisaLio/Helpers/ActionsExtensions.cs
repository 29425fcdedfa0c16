/*
 * Extension methods that invoke an Action taking zero to three arguments only when the delegate is
 * not null, so callers can fire optional callbacks or events without their own null check; every
 * overload goes through one shared null test.
 */
using System;

namespace MisaLio.Helpers
{
    public static class ActionsExtensions
    {
        public static void SafeInvoke(this Action action)
        {
            var isNull = TestForNullAction(action);
            if (!isNull)
                action.Invoke();
        }

        public static void SafeInvoke<T>(this Action<T> action, T param)
        {
            var isNull = TestForNullAction(action);
            if (!isNull)
                action.Invoke(param);
        }

        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 param1, T2 param2)
        {
            var isNull = TestForNullAction(action);
            if (!isNull)
                action.Invoke(param1, param2);
        }

        public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
        {
            var isNull = TestForNullAction(action);
            if (!isNull)
                action.Invoke(param1, param2, param3);
        }

        /// <summary>
        /// Taking object lets this single helper serve every delegate arity.
        /// </summary>
        static bool TestForNullAction(object actionAsObject)
        {
            var isNull = actionAsObject == null;
            return isNull;
        }
    }
}
