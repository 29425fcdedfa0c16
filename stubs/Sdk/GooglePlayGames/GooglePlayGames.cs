// Stand-in for the Google Play Games plugin (outside library): configures, but sign-in is refused ("not signed in").
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
            Debug.Log("[PlayGames] Configured, scopes: " + string.Join(", ", configuration.Scopes));
        }

        public static void Activate()
        {
            Debug.Log("[PlayGames] Activated");
        }

        /// <summary>
        /// Answers false at once with no sign-in attempt, unlike the plugin, which tries to sign
        /// the player in.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("[PlayGames] Authenticate: not signed in");
            callback(false);
        }

        /// <summary>
        /// Always SignInRequired with a null code, as nobody can sign in here.
        /// </summary>
        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            callback(CommonStatusCodes.SignInRequired, null);
        }

        public string GetAccessToken()
        {
            return null;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // Success is what src tests for; SignInRequired is the answer when no one is signed in.
    public enum CommonStatusCodes
    {
        Success,
        SignInRequired
    }

    public class PlayGamesClientConfiguration
    {
        internal readonly List<string> Scopes = new List<string>();

        public class Builder
        {
            private readonly PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration();

            public Builder AddOauthScope(string scope)
            {
                configuration.Scopes.Add(scope);
                return this;
            }

            public Builder WithPermissionRationale(string rationale)
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return configuration;
            }
        }
    }
}
