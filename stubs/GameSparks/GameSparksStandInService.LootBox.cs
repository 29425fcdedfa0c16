// Stand-in for the game's GameSparks server (outside service), lucky-box events: unlocking a box in its slot, opening
// one (its contents are the seed's), and the loot-timer reset, each spending what the client sends as the cost.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameSparks
{
    public static partial class GameSparksStandInService
    {
        static partial void AddLootBoxHandlers()
        {
            EventHandlers["CC_StartUnlockingLuckyBox"] = StartUnlockingLuckyBox;
            EventHandlers["CC_OpenLuckyBox"] = OpenLuckyBox;
            EventHandlers["CC_ResetLootTimer"] = ResetLootTimer;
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

        /// <summary>Spends the costs sent, gives the seed's box contents (cards, soft and hard currency) and empties
        /// the slot the box came from.</summary>
        static Dictionary<string, object> OpenLuckyBox(Dictionary<string, object> attributes)
        {
            int costSC = Int(Value(attributes, "costSC"));
            int costHC = Int(Value(attributes, "costHC"));
            if (Currency(1) < costSC || Currency(2) < costHC)
            {
                return Script("ERROR_MSG", "Not enough currency.");
            }
            Dictionary<string, object> seed = (Dictionary<string, object>)((Dictionary<string, object>)Field("answers"))["CC_OpenLuckyBox"];
            Dictionary<string, object> content = new Dictionary<string, object>((Dictionary<string, object>)seed["result"]);
            content["boxID"] = Value(attributes, "idBox");
            SetCurrency(1, Currency(1) - costSC + Int(content["sc"]));
            SetCurrency(2, Currency(2) - costHC + Int(content["hc"]));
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

        static Dictionary<string, object> ResetLootTimer(Dictionary<string, object> attributes)
        {
            int costHC = Int(Value(attributes, "costHC"));
            if (Currency(2) < costHC)
            {
                return Script("ERROR_MSG", "Not enough currency.");
            }
            SetCurrency(2, Currency(2) - costHC);
            return Script("updatedHCAmount", Currency(2));
        }
    }
}
