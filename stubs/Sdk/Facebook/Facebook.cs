// Stand-in for the Facebook SDK (outside library): initialises, but no one is logged in; login and graph calls answer "not signed in".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public class AccessToken
    {
        // Null: no one is logged in.
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Fixed false in this stub; the SDK reports whether a current access token exists.
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            Debug.Log("[Facebook] Initialised");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Debug.Log("[Facebook] ActivateApp");
        }

        /// <summary>
        /// No login dialog opens: the callback runs at once with the cancelled not-signed-in
        /// result, whatever permissions are asked.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("[Facebook] Login: not signed in");
            callback(new NotSignedInResult());
        }

        /// <summary>
        /// No Graph request is made; query and method are ignored and the same cancelled result
        /// comes back.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            callback(new NotSignedInResult());
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
                                      int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            callback(new NotSignedInResult());
        }

        public static void LogPurchase(float amount, string currency, Dictionary<string, object> parameters)
        {
            Debug.Log("[Facebook] LogPurchase " + amount + " " + currency);
        }
    }

    // The one answer every call gets: cancelled, with the error "not signed in" and an empty body.
    internal class NotSignedInResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        private readonly Dictionary<string, object> empty = new Dictionary<string, object>();

        public string Error
        {
            get { return "not signed in"; }
        }

        public bool Cancelled
        {
            get { return true; }
        }

        public string RawResult
        {
            get { return string.Empty; }
        }

        public IDictionary<string, object> ResultDictionary
        {
            get { return empty; }
        }

        public AccessToken AccessToken
        {
            get { return null; }
        }

        public IEnumerable<string> To
        {
            get { return null; }
        }
    }
}
