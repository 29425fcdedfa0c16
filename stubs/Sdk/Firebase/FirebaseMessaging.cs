// Stand-in for Firebase Cloud Messaging (outside library): the first subscriber to TokenReceived gets a token it
// generates, as a device hands the app its token once messaging starts; no message ever arrives in-process.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        private static string token;

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                if (token == null)
                {
                    token = Guid.NewGuid().ToString("N");
                    value(null, new TokenReceivedEventArgs { Token = token });
                }
            }
            remove
            {
            }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; set; }
    }

    public class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; set; }
        public byte[] RawData { get; set; }
        public FirebaseNotification Notification { get; set; }
    }

    public class FirebaseNotification
    {
        public string Title { get; set; }
    }
}
