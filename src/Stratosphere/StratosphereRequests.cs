/*
 * Request and result payloads for the login, user data, lucky box and match result calls. Every
 * request inherits the session ticket that MakeApiCall fills in for LoginSession calls, and every
 * result inherits the request and custom data fields.
 */
using UnityEngine;
using Warzone;

namespace Stratosphere
{
    #region Login

    public class LoginWithCustomIDRequest : AlmeliaRequest
    {
        public string customID { get; set; }
    }

    public class LoginWithGoogleRequest : AlmeliaRequest
    {
        public string authCode { get; set; }
        public bool errorOnSwitch { get; set; }
    }

    public class LoginWithFacebookRequest : AlmeliaRequest
    {
        public string accessToken { get; set; }
    }

    public class ConnectFacebookRequest : AlmeliaRequest
    {
        public string accessToken { get; set; }
    }

    #endregion

    /// <summary>
    /// Carries no fields beyond the inherited session ticket.
    /// </summary>
    public class GetUserDataRequest : AlmeliaRequest
    {
    }

    public class GetUserDataResult : AlmeliaResult
    {
        public ProfileData userData { get; set; }
    }

    /// <summary>
    /// Values are typed as object, so any set of keys and value kinds can go in one call.
    /// </summary>
    public class UpdateUserDataRequest : AlmeliaRequest
    {
        public System.Collections.Generic.Dictionary<string, object> userData { get; set; }
    }

    /// <summary>
    /// Empty, so MakeApiCall's success callback receives only the inherited fields.
    /// </summary>
    public class UpdateUserDataResult : AlmeliaResult
    {
    }

    public class CollectLuckyBoxRequest : AlmeliaRequest
    {
        ///<summary>Match Type added to LuckyBox</summary>
        public MatchType eMatchType { get; set; }

        ///<summary>LuckyBox gauge</summary>
        public int lbGauge { get; set; }

        ///<summary>matchType 0, 1, and 2 share the same Arena Lv counter</summary>
        public int arenaLevel { get; set; }
    }

    /// <summary>
    /// Carries both a string form of the result and a typed resultData.
    /// </summary>
    public class CollectLuckyBoxResult : AlmeliaResult
    {
        public string rawResult { get; set; }

        public CollectLuckyBoxResultData resultData { get; set; }
    }

    public class OpenLuckyBoxRequest : AlmeliaRequest
    {
        public LuckyBox.SlotType slotType { get; set; }

        public string idBox { get; set; }

        public int costSC { get; set; }

        public int costHC { get; set; }

        public long localDateTime { get; set; }

        public int openedLBSlot { get; set; }
    }

    public class OpenLuckyBoxResult : AlmeliaResult
    {
        /// <summary>
        /// JSON string that is stored in the CB. 
        /// Use the member 'resultData' instead.
        /// </summary>
        public string rawResult { get; set; }
        public OpenLuckyBoxResultData resultData { get; set; }
    }

    public class GetLuckyBoxStatusRequest : AlmeliaRequest
    {
        ///<summary>Initial request on app load should be the only time localDateTime is 0</summary>
        public long localDateTime { get; set; }
    }

    public class GetLuckyBoxStatusResult : AlmeliaResult
    {
        public LuckyBox.LuckyBoxStatus resultData { get; set; }
    }

    public class PostMatchResultRequest : AlmeliaRequest
    {
        /// <summary>
        /// win is sent as an int rather than a bool, as in PostChallengeMatchResultRequest.
        /// </summary>
        public int win { get; set; }

        public int myTrophies { get; set; }

        public int enemyTrophies { get; set; }

        public int destroyedTowers { get; set; }

        /// <summary>Needs to be set based on the MatchType</summary>
        public int matchType { get; set; }

        /// <summary>For ClassicAI only</summary>
        public string npcId { get; set; }

        public long localDateTime { get; set; }
    }

    public class PostMatchResultResult : AlmeliaResult
    {
        public int totalTrophies { get; set; }
        public int earnedTrophies { get; set; }
    }

    /// <summary>
    /// Challenge matches send only the outcome and the instance ID, with no trophies or timestamp.
    /// </summary>
    public class PostChallengeMatchResultRequest : AlmeliaRequest
    {
        public int win { get; set; }

        public string challengeInstanceID { get; set; }
    }
}
