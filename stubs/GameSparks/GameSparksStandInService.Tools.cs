// Stand-in for the game's GameSparks server (outside service): the analytics and developer-tool events (the
// developer menu's Dev_Util script among them). Analytics events need no handler: the service keeps each event's
// last attributes in the record's "events".
using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Core;

namespace GameSparks
{
    public static partial class GameSparksStandInService
    {
        /// <summary>The folder beside the record where CC_UpdateDataTable keeps the uploaded tables, one JSON file each.</summary>
        public static string DataTableFolder
        {
            get { return Path.Combine(DataFolder, "DataTable"); }
        }

        static partial void AddToolsHandlers()
        {
            EventHandlers["CC_RegisterPushID"] = a =>
            {
                Record["push"] = new Dictionary<string, object> { { "platform", Value(a, "platform") }, { "pushID", Value(a, "pushID") } };
                return Script(null, null);
            };
            EventHandlers["CC_UpdateDataTable"] = UpdateDataTable;
            EventHandlers["CC_UpdateCurrency"] = UpdateCurrency;
            EventHandlers["Dev_Util"] = DevUtil;
            EventHandlers["CC_SetPlayerProfileValue"] = a =>
            {
                object value = Value(a, "valueContent");
                Profile[(string)Value(a, "valueName")] = (string)Value(a, "valueIsSerializedData") == "1" ? GSJson.Parse((string)value, false) : value;
                return Script(null, null);
            };
            // "force" (the developer menu's account reset) starts the player afresh from the seed.
            EventHandlers["CC_CreateNewUser"] = a =>
            {
                if ((string)Value(a, "force") == "1")
                {
                    object playerId = Record["playerId"];
                    object deviceId = Record["deviceId"];
                    Record.Clear();
                    Record["playerId"] = playerId;
                    Record["deviceId"] = deviceId;
                }
                return CreateNewUser(a);
            };
        }

        /// <summary>Writes the table the client sends; "append" "1" adds its rows to the table kept so far.</summary>
        static Dictionary<string, object> UpdateDataTable(Dictionary<string, object> attributes)
        {
            string path = Path.Combine(DataTableFolder, (string)Value(attributes, "tableName") + ".json");
            object data = GSJson.Parse((string)Value(attributes, "data"), false);
            if ((string)Value(attributes, "append") == "1" && File.Exists(path))
            {
                List<object> rows = (List<object>)GSJson.Parse(File.ReadAllText(path), false);
                rows.AddRange((List<object>)data);
                data = rows;
            }
            Directory.CreateDirectory(DataTableFolder);
            File.WriteAllText(path, GSJson.Write(data, false));
            return Script(null, null);
        }

        /// <summary>The developer menu's script: "args" holds its function and values as JSON; "AddClanXP" adds "xp" to the
        /// player's clan's XP and tells the client.</summary>
        static Dictionary<string, object> DevUtil(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> args = ReadObject(Value(attributes, "args") as string);
            Dictionary<string, object> clan = OwnClan();
            int xp;
            if (args == null || clan == null || !Equals(Value(args, "func"), "AddClanXP") || !int.TryParse(Value(args, "xp") as string, out xp))
            {
                return Error("args", "INVALID");
            }
            clan["clanXP"] = Int(Value(clan, "clanXP")) + xp;
            PushClanUpdate(clan, new Dictionary<string, object> { { "type", "GeneralClanUpdate" } }, false, "clanXP");
            return Script(null, null);
        }

        /// <summary>Adds the amount the client sends to the currency it names, in the account and in the profile.</summary>
        static Dictionary<string, object> UpdateCurrency(Dictionary<string, object> attributes)
        {
            int amount = Convert.ToInt32(Value(attributes, "amount"));
            string type = (string)Value(attributes, "currencyType");
            string account = type == "sc" ? "currency1" : type == "hc" ? "currency2" : null;
            string field = type == "sc" ? "softCurrency" : type == "hc" ? "hardCurrency" : type == "xp" ? "xp" : type == "medals" ? "trophies" : null;
            if (field == null)
            {
                return Error("currencyType", "UNKNOWN");
            }
            if (account != null)
            {
                Record[account] = Convert.ToInt32(Field(account) ?? 0) + amount;
            }
            Dictionary<string, object> profile = Profile;
            profile[field] = Convert.ToInt32(Value(profile, field) ?? 0) + amount;
            return Script(null, null);
        }
    }
}
