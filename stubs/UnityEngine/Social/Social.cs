// Stand-in for the engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): no platform user is signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("[Social] ReportProgress " + achievementID + " " + progress + ": not signed in");
            if (callback != null)
            {
                callback(false);
            }
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("[Social] ShowAchievementsUI: not signed in");
        }

        private class LocalUser : ILocalUser
        {
            /// <summary>
            /// Always false in this stub, unlike the engine's local user, which answers true once
            /// Authenticate has succeeded.
            /// </summary>
            public bool authenticated
            {
                get { return false; }
            }
        }
    }
}
