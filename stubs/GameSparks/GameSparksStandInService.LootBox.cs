// Stand-in for the game's GameSparks server (outside service), lucky-box events: the box status (kept in the record,
// starting from the seed's), unlocking a box in its slot, opening one, and the loot-timer reset, each spending what the
// client sends as the cost. Rules kept from the game's tables: a box unlocks after its luckyBoxData row's unlockTime;
// its contents are rolled from that row (soft and hard currency between the row's bounds, cardLootAmount cards: the
// guaranteed rare, epic and legendary ones and common ones for the rest, each a random active card of unitData with an
// energy cost, of the row's arena or below, a lower rarity where the table has no card of that one); a free box is
// one of GlobalVariables' freeBoxMaximum, and opening one puts the time all are back freeBoxRefillSpeed minutes later.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameSparks
{
    public static partial class GameSparksStandInService
    {
        static readonly Random BoxRandom = new Random();

        static partial void AddLootBoxHandlers()
        {
            EventHandlers["CC_GetLuckyBoxStatusV2"] = a => Script("result", BoxStatus());
            EventHandlers["CC_StartUnlockingLuckyBox"] = StartUnlockingLuckyBox;
            EventHandlers["CC_OpenLuckyBox"] = OpenLuckyBox;
            EventHandlers["CC_ResetLootTimer"] = ResetLootTimer;
        }

        /// <summary>The player's box status, the seed's answer until a box moves it. Its times are UTC with the zone,
        /// which the client reads as its local time.</summary>
        static Dictionary<string, object> BoxStatus()
        {
            if (!(Field("luckyBoxStatus") is Dictionary<string, object>))
            {
                Dictionary<string, object> seed = (Dictionary<string, object>)((Dictionary<string, object>)Field("answers"))["CC_GetLuckyBoxStatusV2"];
                Record["luckyBoxStatus"] = new Dictionary<string, object>((Dictionary<string, object>)seed["result"]);
            }
            return (Dictionary<string, object>)Field("luckyBoxStatus");
        }

        static DateTime BoxTime(object time)
        {
            return DateTime.Parse((string)time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        static string BoxTime(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        static int BoxVariable(string id)
        {
            return Int(Table("GlobalVariables").First(r => Equals(r["uniqueID"], id))["Value"]);
        }

        /// <summary>The box in the slot starts unlocking, due after the unlock time of its luckyBoxData row
        /// (a UTC time without zone, as the client reads it).</summary>
        static Dictionary<string, object> StartUnlockingLuckyBox(Dictionary<string, object> attributes)
        {
            List<object> inventory = Value(Profile, "luckyBoxInventory") as List<object>;
            int slot = Int(Value(attributes, "boxSlot"));
            Dictionary<string, object> box = inventory != null && slot >= 0 && slot < inventory.Count ? inventory[slot] as Dictionary<string, object> : null;
            Dictionary<string, object> row = box == null ? null : Table("luckyBoxData").FirstOrDefault(r => Equals(r["uniqueID"], box["luckyBoxID"]));
            if (row == null)
            {
                return Script("ERROR_MSG", "No box in this slot.");
            }
            box["bUnlockStarted"] = true;
            box["unlockTimeRaw"] = DateTime.UtcNow.AddSeconds(Int(row["unlockTime"])).ToString("yyyy-MM-ddTHH:mm:ss");
            return Script("updatedBoxInfo", box);
        }

        /// <summary>Spends the costs sent, gives the contents rolled from the box's row and empties the slot the box
        /// came from; a free box takes one of the free boxes and moves their refill time on. A refusal is a script
        /// error, which the client takes as a failed open: box and balances stay as they were.</summary>
        static Dictionary<string, object> OpenLuckyBox(Dictionary<string, object> attributes)
        {
            int costSC = Int(Value(attributes, "costSC"));
            int costHC = Int(Value(attributes, "costHC"));
            Dictionary<string, object> row = Table("luckyBoxData").FirstOrDefault(r => Equals(r["uniqueID"], Value(attributes, "idBox")));
            if (row == null)
            {
                return Error("idBox", "UNKNOWN");
            }
            if (Currency(1) < costSC || Currency(2) < costHC)
            {
                return Error("currency", "NOT_ENOUGH");
            }
            if (Int(Value(attributes, "slotType")) == 1)
            {
                // The free boxes are all there at the refill time; each refill interval before it is one box short.
                int refill = BoxVariable("freeBoxRefillSpeed") * 60;
                DateTime now = DateTime.UtcNow;
                DateTime refilled = BoxTime(BoxStatus()["freeBoxTimer"]);
                if ((refilled - now).TotalSeconds > (BoxVariable("freeBoxMaximum") - 1) * refill)
                {
                    return Error("freeBox", "NONE_LEFT");
                }
                BoxStatus()["freeBoxTimer"] = BoxTime((refilled > now ? refilled : now).AddSeconds(refill));
            }
            Dictionary<string, object> content = RollBox(row);
            content["boxID"] = Value(attributes, "idBox");
            SetCurrency(1, Currency(1) - costSC);
            SetCurrency(2, Currency(2) - costHC);
            CreditBox(content);
            List<object> inventory = Value(Profile, "luckyBoxInventory") as List<object>;
            int slot = Int(Value(attributes, "boxSlot"));
            if (inventory != null && slot >= 0 && slot < inventory.Count)
            {
                inventory[slot] = null;
            }
            Dictionary<string, object> answer = Script("result", content);
            ((Dictionary<string, object>)answer["scriptData"])["updatedHCAmount"] = Currency(2);
            return answer;
        }

        /// <summary>Gives the player a box's contents: its currencies and its cards.</summary>
        static Dictionary<string, object> CreditBox(Dictionary<string, object> content)
        {
            SetCurrency(1, Currency(1) + Int(content["sc"]));
            SetCurrency(2, Currency(2) + Int(content["hc"]));
            Dictionary<string, object> cards = (Dictionary<string, object>)Profile["cardCollection"];
            foreach (Dictionary<string, object> drop in ((Dictionary<string, object>)content["cardDrops"]).Values.SelectMany(group => (List<object>)group))
            {
                string id = (string)drop["id"];
                if (!cards.ContainsKey(id))
                {
                    cards[id] = new Dictionary<string, object> { { "uniqueID", id }, { "level", 1 }, { "owned", 0 }, { "skinIndex", 0 } };
                }
                Dictionary<string, object> card = (Dictionary<string, object>)cards[id];
                card["owned"] = Int(card["owned"]) + Int(drop["amount"]);
            }
            return content;
        }

        /// <summary>A box's contents from its luckyBoxData row, in the layout the client reads: the cards grouped by
        /// rarity, each card once with its amount.</summary>
        static Dictionary<string, object> RollBox(Dictionary<string, object> row)
        {
            List<Dictionary<string, object>> units = Table("unitData").Where(u => true.Equals(u["bActive"]) && Int(u["cost"]) > 0 && Int(u["arena"]) <= Int(row["arenaLevel"])).ToList();
            int[] counts = { 0, Int(row["guaranteedRareCards"]), Int(row["guaranteedEpicCards"]), Int(row["guaranteedLegendaryCards"]) };
            counts[0] = Int(row["cardLootAmount"]) - counts.Sum();
            Dictionary<string, object> drops = new Dictionary<string, object>();
            for (int rarity = 0; rarity < counts.Length; rarity++)
            {
                int r = rarity;
                while (r > 0 && !units.Any(u => Int(u["rarity"]) == r))
                {
                    r--;
                }
                List<Dictionary<string, object>> pool = units.Where(u => Int(u["rarity"]) == r).ToList();
                for (int n = 0; n < counts[rarity] && pool.Count > 0; n++)
                {
                    string id = (string)pool[BoxRandom.Next(pool.Count)]["uniqueID"];
                    List<object> group = drops.TryGetValue(RarityColumns[r], out object found) ? (List<object>)found : new List<object>();
                    drops[RarityColumns[r]] = group;
                    Dictionary<string, object> drop = group.Cast<Dictionary<string, object>>().FirstOrDefault(d => Equals(d["id"], id));
                    if (drop == null)
                    {
                        group.Add(drop = new Dictionary<string, object> { { "id", id }, { "amount", 0 } });
                    }
                    drop["amount"] = Int(drop["amount"]) + 1;
                }
            }
            return new Dictionary<string, object>
            {
                { "name", row["name"] },
                { "sc", BoxRandom.Next(Int(row["scLootMin"]), Int(row["scLootMax"]) + 1) },
                { "hc", BoxRandom.Next(Int(row["hcLootMin"]), Int(row["hcLootMax"]) + 1) },
                { "cardDrops", drops },
                { "bonusRate", 0 }
            };
        }

        /// <summary>Spends the refill's price and resets the loot timer: every loot box of the day is there again.</summary>
        static Dictionary<string, object> ResetLootTimer(Dictionary<string, object> attributes)
        {
            int costHC = Int(Value(attributes, "costHC"));
            if (Currency(2) < costHC)
            {
                return Script("ERROR_MSG", "Not enough currency.");
            }
            SetCurrency(2, Currency(2) - costHC);
            BoxStatus()["lootBoxTimer"] = BoxTime(DateTime.UtcNow);
            return Script("updatedHCAmount", Currency(2));
        }
    }
}
