// Stand-in for the game's GameSparks server (outside service): a plain in-process service that keeps one
// player's record in a JSON file. It authenticates by device id, answers account details, keeps what the
// client uploads, and answers events from the record. Where the server would apply a rule of the game's
// tables (a price, a cost, a box's contents, a reward), it applies that table's row, as the client shows and
// checks it; each area file (GameSparksStandInService.<Area>.cs) states at its top the rules it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks
{
    /// <summary>
    /// The record is one JSON object: playerId, deviceId, displayName, userName, currency1..3, "custom"
    /// (the profile that CC_UpdateUserDataV3 uploads), "config" (CC_PartialUpdateUserConfig's values),
    /// "completedConditionalTutorials", "inbox" (mail objects), the collections the client uploads
    /// (playerDataCollection, achievementDataCollection, collectedSteps), "events" (the attributes last
    /// sent with each event key) and "answers" (script data to answer an event key with).
    /// CC_CreateNewUser fills a new player's record from the seed: a JSON object in the record's layout,
    /// the Seed.json embedded with the stand-in.
    /// </summary>
    public static partial class GameSparksStandInService
    {
        const string RecordFileName = "GameSparksStandIn.json";
        const string SeedResource = "GameSparks.Seed.json";

        static string s_dataFolder;
        static string s_recordPath;
        static Dictionary<string, object> s_record;
        static bool s_authenticated;

        /// <summary>Handlers for event keys: each gets the event's attributes and returns the answer,
        /// holding "scriptData" and/or "error". Keys without a handler answer from the record's "answers",
        /// or an empty script data.</summary>
        public static readonly Dictionary<string, Func<Dictionary<string, object>, Dictionary<string, object>>> EventHandlers =
            new Dictionary<string, Func<Dictionary<string, object>, Dictionary<string, object>>>
            {
                { "CC_CreateNewUser", CreateNewUser },
                { "CC_UpdateUserDataV3", UpdateUserData },
                { "CC_PartialUpdateUserConfig", PartialUpdateUserConfig },
                { "CC_GetServerTime", a => Script("timeStamp", (double)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) },
                { "CC_GetAllCompletedConditionalTutorials", a => Script("result", List("completedConditionalTutorials")) },
                { "CC_UpdateConditionalTutorial", UpdateConditionalTutorial },
                { "CC_GetInboxStatus", InboxStatus },
                { "CC_GetCollectedPlayerData", a => Script("playerDataCollection", Field("playerDataCollection") ?? new Dictionary<string, object>()) },
                { "CC_UpdateCollectedPlayerData", a => Keep(a, "playerDataCollection") },
                { "CC_GetCollectedAchievementDataV2", CollectedAchievementData },
                { "CC_UpdateCollectedAchievementData", a => Keep(a, "achievementDataCollection", "collectedSteps") },
                { "CC_GetBoughtSpecialOffers", a => Script("boughtSpecialOffers", List("boughtSpecialOffers")) },
                { "CC_GetPlayersReplays", a => Script("playerReplays", List("replays")) },
                { "CC_GetStoreStatus", a => Script("result", StoreStatus(a)) },
                { "CC_UpdateStoreStatus", UpdateStoreStatus },
                { "CC_SkipTutorial", SkipTutorial }
            };

        // Each area's events are answered in a file of its own, GameSparksStandInService.<Area>.cs.
        static GameSparksStandInService()
        {
            AddMenuHandlers();
            AddDeckHandlers();
            AddLootBoxHandlers();
            AddStoreHandlers();
            AddClanHandlers();
            AddSocialHandlers();
            AddMatchHandlers();
            AddMultiplayerHandlers();
            AddToolsHandlers();
        }

        static partial void AddMenuHandlers();
        static partial void AddDeckHandlers();
        static partial void AddLootBoxHandlers();
        static partial void AddStoreHandlers();
        static partial void AddClanHandlers();
        static partial void AddSocialHandlers();
        static partial void AddMatchHandlers();
        static partial void AddMultiplayerHandlers();
        static partial void AddToolsHandlers();

        /// <summary>Folder of the record file, by default the engine's data folder. Setting it starts the
        /// service afresh from that folder.</summary>
        public static string DataFolder
        {
            get { return s_dataFolder ?? Application.persistentDataPath; }
            set
            {
                s_dataFolder = value;
                s_record = null;
                s_authenticated = false;
            }
        }

        /// <summary>While set, every authentication answers an error. A test sets it, or the environment variable
        /// GAMESPARKS_STANDIN_REFUSE_AUTH=1 for a host process.</summary>
        public static bool RefuseAuthentication { get; set; } = Environment.GetEnvironmentVariable("GAMESPARKS_STANDIN_REFUSE_AUTH") == "1";

        /// <summary>The record of the data folder; another folder's record is read afresh, unauthenticated.</summary>
        public static Dictionary<string, object> Record
        {
            get
            {
                if (s_record == null || s_recordPath != RecordPath)
                {
                    s_recordPath = RecordPath;
                    s_record = ReadObject(File.Exists(s_recordPath) ? File.ReadAllText(s_recordPath) : null) ?? new Dictionary<string, object>();
                    s_authenticated = false;
                }
                return s_record;
            }
        }

        static string RecordPath
        {
            get { return Path.Combine(DataFolder, RecordFileName); }
        }

        public static void Save()
        {
            Dictionary<string, object> record = Record;
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(RecordPath, GSJson.Write(record, true));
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
            else if (!s_authenticated || s_recordPath != RecordPath)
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
                Record.Clear();
                Record["playerId"] = Guid.NewGuid().ToString("N").Substring(0, 24);
                Record["deviceId"] = deviceId;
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
                { "currency1", Field("currency1") ?? 0 },
                { "currency2", Field("currency2") ?? 0 },
                { "currency3", Field("currency3") ?? 0 },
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

        /// <summary>A new player (a record without a profile) gets every seed entry the record lacks.</summary>
        static Dictionary<string, object> CreateNewUser(Dictionary<string, object> attributes)
        {
            if (!Record.ContainsKey("custom"))
            {
                Dictionary<string, object> seed = ReadObject(EmbeddedSeed());
                if (seed == null)
                {
                    return Error("seed", "MISSING");
                }
                foreach (KeyValuePair<string, object> entry in seed)
                {
                    if (!Record.ContainsKey(entry.Key))
                    {
                        Record[entry.Key] = entry.Value;
                    }
                }
            }
            return Script(null, null);
        }

        static Dictionary<string, object> UpdateUserData(Dictionary<string, object> attributes)
        {
            Record["custom"] = attributes["userData"];
            return Script(null, null);
        }

        static Dictionary<string, object> PartialUpdateUserConfig(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> config = Field("config") as Dictionary<string, object> ?? new Dictionary<string, object>();
            config[attributes["path"] as string] = attributes.ContainsKey("value") ? attributes["value"] : null;
            Record["config"] = config;
            return Script(null, null);
        }

        static Dictionary<string, object> UpdateConditionalTutorial(Dictionary<string, object> attributes)
        {
            List<object> completed = List("completedConditionalTutorials");
            string tutorialId = attributes["tutorialID"] as string;
            completed.Remove(tutorialId);
            if ((attributes["played"] as string) != "0")
            {
                completed.Add(tutorialId);
            }
            Record["completedConditionalTutorials"] = completed;
            return Script(null, null);
        }

        static Dictionary<string, object> InboxStatus(Dictionary<string, object> attributes)
        {
            int total = 0;
            int unread = 0;
            foreach (object item in List("inbox"))
            {
                Dictionary<string, object> mail = item as Dictionary<string, object>;
                if (mail != null && !true.Equals(Value(mail, "deleted")))
                {
                    total++;
                    unread += true.Equals(Value(mail, "read")) ? 0 : 1;
                }
            }
            return Script("result", new Dictionary<string, object> { { "totalCount", total }, { "unreadCount", unread } });
        }

        /// <summary>The cards the client has bought on its local date (the day of the local time it sends); a new date starts
        /// with none.</summary>
        static Dictionary<string, object> StoreStatus(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> status = Field("storeStatus") as Dictionary<string, object>;
            DateTime kept, sent;
            if (status == null || !DateTime.TryParse(Value(status, "date") as string, out kept) || !DateTime.TryParse(Value(attributes, "localDate") as string, out sent) || kept.Date != sent.Date)
            {
                status = new Dictionary<string, object> { { "date", Value(attributes, "localDate") }, { "cardPurchases", new Dictionary<string, object>() } };
                Record["storeStatus"] = status;
            }
            return status;
        }

        static Dictionary<string, object> UpdateStoreStatus(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> purchases = (Dictionary<string, object>)StoreStatus(attributes)["cardPurchases"];
            string cardId = Value(attributes, "cardID") as string;
            purchases[cardId] = Convert.ToInt32(Value(purchases, cardId) ?? 0) + Convert.ToInt32(Value(attributes, "amount") ?? 0);
            return Script("result", Record["storeStatus"]);
        }

        /// <summary>Skipping marks the seed's tutorial missions as done and gives what playing them would have: each
        /// mission's reward boxes (rewardData's "lb"), rolled as CC_OpenLuckyBox rolls a box and merged into the seed's
        /// empty box, and the platoon box of luckyBoxData's "lbi_05_1". Both are credited, then the player's hand, cards
        /// and currencies are answered as the record holds them.</summary>
        static Dictionary<string, object> SkipTutorial(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> profile = (Dictionary<string, object>)Field("custom");
            Dictionary<string, object> seed = (Dictionary<string, object>)((Dictionary<string, object>)Field("answers"))["CC_SkipTutorial"];
            Dictionary<string, object> progress = Value(profile, "campaignMissionStats") as Dictionary<string, object> ?? new Dictionary<string, object>();
            Dictionary<string, object> merged = ReadObject(GSJson.Write(seed["mergedTutorialBoxesContent"], false));
            foreach (KeyValuePair<string, object> mission in (Dictionary<string, object>)seed["updatedCampaignProgress"])
            {
                progress[mission.Key] = mission.Value;
                Dictionary<string, object> row = Table("missionData").First(m => Equals(m["uniqueID"], mission.Key));
                foreach (Dictionary<string, object> reward in Table("rewardData").Where(r => Equals(r["type"], "lb") && new[] { row["reward1"], row["reward2"], row["reward3"] }.Contains(r["uniqueID"])))
                {
                    Dictionary<string, object> box = CreditBox(RollBox(Table("luckyBoxData").First(b => Equals(b["uniqueID"], reward["itemID"]))));
                    merged["sc"] = Int(merged["sc"]) + Int(box["sc"]);
                    merged["hc"] = Int(merged["hc"]) + Int(box["hc"]);
                    Dictionary<string, object> drops = (Dictionary<string, object>)merged["cardDrops"];
                    foreach (KeyValuePair<string, object> group in (Dictionary<string, object>)box["cardDrops"])
                    {
                        List<object> into = drops.TryGetValue(group.Key, out object found) ? (List<object>)found : new List<object>();
                        drops[group.Key] = into;
                        foreach (Dictionary<string, object> drop in (List<object>)group.Value)
                        {
                            Dictionary<string, object> same = into.Cast<Dictionary<string, object>>().FirstOrDefault(d => Equals(d["id"], drop["id"]));
                            if (same == null)
                            {
                                into.Add(same = new Dictionary<string, object> { { "id", drop["id"] }, { "amount", 0 } });
                            }
                            same["amount"] = Int(same["amount"]) + Int(drop["amount"]);
                        }
                    }
                }
            }
            profile["campaignMissionStats"] = progress;
            Dictionary<string, object> platoon = CreditBox(RollBox(Table("luckyBoxData").First(b => Equals(b["uniqueID"], "lbi_05_1"))));
            platoon["boxID"] = "lbi_05_1";
            Dictionary<string, object> answer = new Dictionary<string, object>
            {
                { "updatedCampaignProgress", progress },
                { "mergedTutorialBoxesContent", merged },
                { "platoonBoxContent", platoon },
                { "updatedAchievementHighestArena", Value(profile, "arenaLevel") ?? 0 },
                { "newMainHand", ((List<object>)profile["hands"])[0] },
                { "updatedCardCollection", profile["cardCollection"] },
                { "updatedSCAmount", Field("currency1") ?? 0 },
                { "updatedHCAmount", Field("currency2") ?? 0 }
            };
            return new Dictionary<string, object> { { "scriptData", answer } };
        }

        /// <summary>Answers the asked player's achievement collections: the player's own as uploaded, or a seed
        /// player's as the seed holds them; the script's error message while there are none.</summary>
        static Dictionary<string, object> CollectedAchievementData(Dictionary<string, object> attributes)
        {
            string playerId = Value(attributes, "playerID") as string;
            Dictionary<string, object> holder = playerId == null || playerId == (string)Field("playerId") ? Record : Player(playerId) ?? new Dictionary<string, object>();
            if (Value(holder, "achievementDataCollection") == null)
            {
                return Script("ERROR_MSG", "No achievement data for this player.");
            }
            Dictionary<string, object> answer = Script("achievementDataCollection", Value(holder, "achievementDataCollection"));
            ((Dictionary<string, object>)answer["scriptData"])["collectedSteps"] = Value(holder, "collectedSteps") ?? new Dictionary<string, object>();
            return answer;
        }

        /// <summary>Keeps the attributes named, each the JSON text of an object, in the record.</summary>
        static Dictionary<string, object> Keep(Dictionary<string, object> attributes, params string[] keys)
        {
            foreach (string key in keys)
            {
                Record[key] = ReadObject(Value(attributes, key) as string) ?? new Dictionary<string, object>();
            }
            return Script(null, null);
        }

        static Dictionary<string, object> Script(string key, object value)
        {
            Dictionary<string, object> scriptData = new Dictionary<string, object>();
            if (key != null)
            {
                scriptData[key] = value;
            }
            return new Dictionary<string, object> { { "scriptData", scriptData } };
        }

        static List<object> List(string key)
        {
            return Field(key) as List<object> ?? new List<object>();
        }

        /// <summary>The profile the client uploads (CC_UpdateUserDataV3).</summary>
        static Dictionary<string, object> Profile
        {
            get { return (Dictionary<string, object>)Field("custom"); }
        }

        static object Field(string key)
        {
            return Value(Record, key);
        }

        static object Value(Dictionary<string, object> data, string key)
        {
            object value;
            return data.TryGetValue(key, out value) ? value : null;
        }

        static Dictionary<string, object> Error(string key, string value)
        {
            return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { key, value } } } };
        }

        static string EmbeddedSeed()
        {
            using (Stream stream = typeof(GameSparksStandInService).Assembly.GetManifestResourceStream(SeedResource))
            {
                return stream == null ? null : new StreamReader(stream).ReadToEnd();
            }
        }

        static Dictionary<string, object> ReadObject(string json)
        {
            return string.IsNullOrEmpty(json) ? null : GSJson.Parse(json, false) as Dictionary<string, object>;
        }
    }
}
