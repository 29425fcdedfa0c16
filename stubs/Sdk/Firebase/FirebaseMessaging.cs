// Stand-in for Firebase Cloud Messaging (outside library): the events exist, but no token or message ever arrives in-process.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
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
