// Stand-in for the DeltaDNA analytics SDK (outside library): keeps and logs recorded events; engagements answer with no parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DeltaDNA
{
    public class DDNA
    {
        private const string UserIdKey = "DDNA_USER_ID";
        private static DDNA instance;
        private readonly Settings settings = new Settings();
        private readonly List<GameEvent> recorded = new List<GameEvent>();
        private bool started;

        public static DDNA Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DDNA();
                }
                return instance;
            }
        }

        public string ClientVersion { get; set; }

        public Settings Settings
        {
            get { return settings; }
        }

        // Empty until StartSDK first runs on this device; kept in PlayerPrefs like the SDK's own id.
        public string UserID
        {
            get { return PlayerPrefs.GetString(UserIdKey); }
        }

        // Every event recorded since start, in order (ToString shows name and parameters).
        public IList<GameEvent> RecordedEvents
        {
            get { return recorded; }
        }

        /// <summary>
        /// Only logs the choice; event timestamps are unaffected here, while the SDK would switch
        /// to the collect service's time.
        /// </summary>
        public void UseCollectTimestamp(bool useCollect)
        {
            Debug.Log("[DeltaDNA] UseCollectTimestamp " + useCollect);
        }

        /// <summary>
        /// The envKey is ignored and the Settings flags are never read, so no first-run newPlayer
        /// event is recorded here. The SDK records one when OnFirstRunSendNewPlayerEvent is set.
        /// </summary>
        public void StartSDK(string envKey, string collectUrl, string engageUrl)
        {
            if (string.IsNullOrEmpty(UserID))
            {
                PlayerPrefs.SetString(UserIdKey, Guid.NewGuid().ToString());
                PlayerPrefs.Save();
            }
            started = true;
            Debug.Log("[DeltaDNA] Started, user " + UserID + ", collect " + collectUrl + ", engage " + engageUrl);
        }

        /// <summary>
        /// Nothing is sent: the event stays in RecordedEvents for the life of the process and is
        /// logged, whereas the SDK queues events for upload to collect.
        /// </summary>
        public void RecordEvent<T>(T gameEvent) where T : GameEvent
        {
            if (!started)
            {
                Debug.LogWarning("[DeltaDNA] Event " + gameEvent.Name + " recorded before StartSDK");
            }
            recorded.Add(gameEvent);
            Debug.Log("[DeltaDNA] Record " + gameEvent);
        }

        // No engage service answers here: the callback gets a response without parameters.
        public void RequestEngagement(Engagement engagement, Action<Dictionary<string, object>> callback)
        {
            Debug.Log("[DeltaDNA] Engagement " + engagement.DecisionPoint + " answered with no parameters");
            callback(new Dictionary<string, object>());
        }
    }

    public class Settings
    {
        public bool UseEventStore { get; set; }
        public bool OnFirstRunSendNewPlayerEvent { get; set; }
    }

    public static class ClientInfo
    {
        // The device region, or null when the system has none (invariant culture).
        public static string CountryCode
        {
            get
            {
                if (CultureInfo.CurrentCulture.Name.Length == 0)
                {
                    return null;
                }
                return RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }
        }
    }

    public class GameEvent
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public GameEvent(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        public GameEvent AddParam(string key, object value)
        {
            parameters[key] = value;
            return this;
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                parts.Add(pair.Key + "=" + pair.Value);
            }
            return Name + " {" + string.Join(", ", parts) + "}";
        }
    }

    public class Engagement
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public Engagement(string decisionPoint)
        {
            DecisionPoint = decisionPoint;
        }

        internal string DecisionPoint { get; private set; }

        public Engagement AddParam(string key, object value)
        {
            parameters[key] = value;
            return this;
        }
    }

    public class Product
    {
        private readonly List<string> entries = new List<string>();

        public Product SetRealCurrency(string currencyType, int amount)
        {
            entries.Add("real " + currencyType + " " + amount);
            return this;
        }

        public Product AddVirtualCurrency(string name, string type, int amount)
        {
            entries.Add("virtual " + name + "/" + type + " " + amount);
            return this;
        }

        public Product AddItem(string name, string type, int amount)
        {
            entries.Add("item " + name + "/" + type + " " + amount);
            return this;
        }

        public override string ToString()
        {
            return "[" + string.Join("; ", entries) + "]";
        }
    }
}
