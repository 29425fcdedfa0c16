using System;
using Tactile;

namespace Stratosphere
{
    /// <summary>
    /// Per-call state carried through the HTTP layer from request to callbacks.
    /// </summary>
    public class RequestContainer
    {
        public String FullUrl; // Help with debugging
        public String ApiEndpoint; // Used for replays in some scenarios
        public byte[] Payload; // Buffer that holds the payload for the request
        public String JsonResponse; // Filled with text result prior to deserialization
        public Action DeserializeResultJson; // Invoked after json is received
        public AlmeliaResult ApiResult; // Output of deserializing the result json
        public AlmeliaRequest ApiRequest; // Used for retry operations
        public Object CustomData; // Used to pass state along to the callbacks with special data
        /* Track which key was used when authenticating request */
        public AlmeliaAPI.AuthType AuthKey;
        /// <summary>
        /// The callback to be run after it is decided the call succeeded
        /// </summary>
        public Action InvokeSuccessCallback;
        /// <summary>
        /// The callback to be run if an error occurs
        /// </summary>
        public Action<String> ErrorCallback;
    }

    public class AlmeliaAPI : UnityEngine.MonoBehaviour
    {
        private static IAlmeliaHttp httpInstance;

        public enum AuthType
        {
            None,
            LoginSession,
        }

        public static AlmeliaAPI Instance { get; set; }

      public void Awake()
       {
            DontDestroyOnLoad(this);
       }


        /// <summary>
        /// Create transport object and set security if this is the first call
        /// </summary>
        public static void InitializeHttp()
        {
            // Only the first call creates the transport and the instance. Later calls return
            // early, so MakeApiCall can call this every time.
            if (httpInstance != null)
                return; // Only called once
            httpInstance = new AlmeliaWWW(); // API supports only WWW/UnityWeb right now.
            httpInstance.InitializeHttp();

            CreateInstance();
        }

        public static void MakeApiCall<TResult>(String apiEndpoint, AlmeliaRequest request, AuthType authType, Action<TResult> resultCallback, Action<String> errorCallback) where TResult : AlmeliaResult, new()
        {
            InitializeHttp();
            var reqContainer = new RequestContainer { ApiEndpoint = apiEndpoint, FullUrl = AlmeliaAPISettings.GetFullUrl(apiEndpoint), AuthKey = authType, ApiRequest = request };
            // The ticket is written into the caller's request object before serializing, so it
            // becomes part of the payload.
            if (authType == AuthType.LoginSession)
                request.sessionTicket = httpInstance.GetAuthKey();

            string reqStr = JsonWrapper.SerializeObject(request);
            reqContainer.Payload = System.Text.Encoding.UTF8.GetBytes(reqStr);
            reqContainer.ErrorCallback = errorCallback;
            // Deserialization is deferred until the transport has filled JsonResponse. The cast in
            // the success callback relies on this having run first.
            reqContainer.DeserializeResultJson = () =>
            {
                reqContainer.ApiResult = (AlmeliaResult) JsonWrapper.DeserializeObject<TResult>(reqContainer.JsonResponse, Util.ApiSerializerStrategy);
            };
            reqContainer.InvokeSuccessCallback = () =>
            {
                // A null result callback is allowed.
                if (resultCallback != null)
                    resultCallback((TResult)reqContainer.ApiResult);
            };
            httpInstance.MakeApiCall(reqContainer);
        }
              
        public static void CreateInstance()
        {
       if (Instance == null)
            {
                // Reuses an instance already in the scene, or creates one. Awake keeps it across
                // scene loads.
                Instance = FindObjectOfType(typeof(AlmeliaAPI)) as AlmeliaAPI;

                if (Instance == null)
                {
                    var obj = new UnityEngine.GameObject(typeof(AlmeliaAPI).Name);
                    Instance = (AlmeliaAPI)obj.AddComponent(typeof(AlmeliaAPI));
                }
            }
        }        
    }

    public class HttpResponseObject
    {
        public int code { get; set; }
        public string status { get; set; }
        public object data { get; set; }
    }

    public class AlmeliaRequest
    {
        /// <summary>
        /// MakeApiCall fills this for LoginSession calls.
        /// </summary>
        public string sessionTicket { get; set; }
    }

    public class AlmeliaResult
    {
        public AlmeliaRequest request;
        public System.Object customData;
    }

    public class LoginResult : AlmeliaResult
    {
        public LoginResult()
        {
            // errorType is S_OK unless deserialization sets it.
            errorType = LoginErrorType.S_OK;
        }

        public bool success { get; set; }
        public LoginErrorType errorType { get; set; }
        public string sessionTicket { get; set; }
        public string uid { get; set; }
        public bool newlyCreated { get; set; }
    }
}
