// Stand-in for the game's GameSparks server (outside service): a plain in-process service that keeps one
// player's record in a JSON file. It authenticates by device id, answers account details, keeps what the
// client uploads, and answers events from the record. It holds no game rules.
using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Core;

namespace GameSparks
{
    /// <summary>
    /// The record is one JSON object: playerId, deviceId, displayName, userName, currency1..3, "custom"
    /// (the profile that CC_UpdateUserDataV3 uploads), "events" (the attributes last sent with each event
    /// key) and "answers" (script data to answer an event key with, e.g. from the seed file).
    /// </summary>
    public static class GameSparksStandInService
    {
        const string RecordFileName = "GameSparksStandIn.json";

        static string s_dataFolder = Directory.GetCurrentDirectory();
        static Dictionary<string, object> s_record;
        static bool s_authenticated;

        /// <summary>Handlers for event keys: each gets the event's attributes and returns the answer,
        /// holding "scriptData" and/or "error". Keys without a handler answer from the record's "answers",
        /// or an empty script data.</summary>
        public static readonly Dictionary<string, Func<Dictionary<string, object>, Dictionary<string, object>>> EventHandlers =
            new Dictionary<string, Func<Dictionary<string, object>, Dictionary<string, object>>>
            {
                { "CC_UpdateUserDataV3", UpdateUserData }
            };

        /// <summary>Folder of the record file. Setting it starts the service afresh from that folder.</summary>
        public static string DataFolder
        {
            get { return s_dataFolder; }
            set
            {
                s_dataFolder = value;
                s_record = null;
                s_authenticated = false;
            }
        }

        /// <summary>A JSON file in the record's layout that a new player's record starts from; none if null.</summary>
        public static string SeedFile { get; set; }

        /// <summary>While set, every authentication answers an error.</summary>
        public static bool RefuseAuthentication { get; set; }

        public static Dictionary<string, object> Record
        {
            get
            {
                if (s_record == null)
                {
                    s_record = ReadObject(RecordPath) ?? new Dictionary<string, object>();
                }
                return s_record;
            }
        }

        static string RecordPath
        {
            get { return Path.Combine(s_dataFolder, RecordFileName); }
        }

        public static void Save()
        {
            Directory.CreateDirectory(s_dataFolder);
            File.WriteAllText(RecordPath, GSJson.Write(Record, true));
        }

        /// <summary>Sends a message (a JSON object with "@class" ".ScriptMessage" or ".TeamChatMessage")
        /// to the client's listeners on the next frame.</summary>
        public static void PushMessage(Dictionary<string, object> message)
        {
            GSTransport.Post(GSJson.Write(message, false));
        }

        /// <summary>Answers one request, JSON text in and out, as the server would.</summary>
        internal static string Handle(string requestJson)
        {
            Dictionary<string, object> request = (Dictionary<string, object>)GSJson.Parse(requestJson, false);
            string requestClass = request["@class"] as string;
            Dictionary<string, object> answer;
            if (requestClass == ".DeviceAuthenticationRequest")
            {
                answer = Authenticate(request["deviceId"] as string);
            }
            else if (!s_authenticated)
            {
                answer = Error("authentication", "NOTAUTHORIZED");
            }
            else if (requestClass == ".LogEventRequest")
            {
                answer = LogEvent(request);
            }
            else if (requestClass == ".AccountDetailsRequest")
            {
                answer = AccountDetails();
            }
            else if (requestClass == ".ChangeUserDetailsRequest")
            {
                Record["userName"] = request["userName"];
                Save();
                answer = new Dictionary<string, object>();
            }
            else if (requestClass == ".FacebookConnectRequest" || requestClass == ".GooglePlayConnectRequest")
            {
                answer = Error("accessToken", "NOTAUTHENTICATED");
            }
            else if (requestClass == ".SocialDisconnectRequest")
            {
                answer = Error("systemId", "NOT_CONNECTED");
            }
            else if (requestClass == ".GooglePlayBuyGoodsRequest" || requestClass == ".IOSBuyGoodsRequest")
            {
                answer = Error("verificationError", "NOT_PAID");
            }
            else
            {
                answer = Error("@class", "UNKNOWN");
            }
            answer["@class"] = requestClass.Replace("Request", "Response");
            return GSJson.Write(answer, false);
        }

        static Dictionary<string, object> Authenticate(string deviceId)
        {
            if (RefuseAuthentication)
            {
                s_authenticated = false;
                return Error("DETAILS", "UNRECOGNISED");
            }
            bool newPlayer = Field("playerId") == null || (Field("deviceId") as string) != deviceId;
            if (newPlayer)
            {
                s_record = (SeedFile != null ? ReadObject(SeedFile) : null) ?? new Dictionary<string, object>();
                s_record["playerId"] = Guid.NewGuid().ToString("N").Substring(0, 24);
                s_record["deviceId"] = deviceId;
                foreach (string currency in new[] { "currency1", "currency2", "currency3" })
                {
                    if (!s_record.ContainsKey(currency))
                    {
                        s_record[currency] = 0;
                    }
                }
                Save();
            }
            s_authenticated = true;
            return new Dictionary<string, object>
            {
                { "authToken", Guid.NewGuid().ToString() },
                { "userId", Record["playerId"] },
                { "displayName", Field("displayName") },
                { "newPlayer", newPlayer }
            };
        }

        static Dictionary<string, object> AccountDetails()
        {
            Dictionary<string, object> scriptData = new Dictionary<string, object>();
            if (Record.ContainsKey("custom"))
            {
                scriptData["custom"] = Record["custom"];
            }
            return new Dictionary<string, object>
            {
                { "userId", Record["playerId"] },
                { "displayName", Field("displayName") },
                { "currency1", Field("currency1") },
                { "currency2", Field("currency2") },
                { "currency3", Field("currency3") },
                { "externalIds", new Dictionary<string, object>() },
                { "scriptData", scriptData }
            };
        }

        static Dictionary<string, object> LogEvent(Dictionary<string, object> request)
        {
            string eventKey = request.ContainsKey("eventKey") ? request["eventKey"] as string : null;
            if (eventKey == null)
            {
                return Error("eventKey", "REQUIRED");
            }
            Dictionary<string, object> attributes = new Dictionary<string, object>(request);
            attributes.Remove("@class");
            attributes.Remove("eventKey");
            Dictionary<string, object> events = Field("events") as Dictionary<string, object> ?? new Dictionary<string, object>();
            events[eventKey] = attributes;
            Record["events"] = events;
            Func<Dictionary<string, object>, Dictionary<string, object>> handler;
            Dictionary<string, object> answer;
            if (EventHandlers.TryGetValue(eventKey, out handler))
            {
                answer = handler(attributes);
            }
            else
            {
                Dictionary<string, object> answers = Field("answers") as Dictionary<string, object>;
                object scriptData = answers != null && answers.ContainsKey(eventKey) ? answers[eventKey] : new Dictionary<string, object>();
                answer = new Dictionary<string, object> { { "scriptData", scriptData } };
            }
            Save();
            return answer;
        }

        static Dictionary<string, object> UpdateUserData(Dictionary<string, object> attributes)
        {
            Record["custom"] = attributes["userData"];
            return new Dictionary<string, object> { { "scriptData", new Dictionary<string, object>() } };
        }

        static object Field(string key)
        {
            object value;
            return Record.TryGetValue(key, out value) ? value : null;
        }

        static Dictionary<string, object> Error(string key, string value)
        {
            return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { key, value } } } };
        }

        static Dictionary<string, object> ReadObject(string path)
        {
            return File.Exists(path) ? GSJson.Parse(File.ReadAllText(path), false) as Dictionary<string, object> : null;
        }
    }
}
