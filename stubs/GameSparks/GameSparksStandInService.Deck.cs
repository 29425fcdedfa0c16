// Stand-in for the game's GameSparks server (outside service), deck events: a card's skin and its upgrade, kept in
// the player's record. The upgrade's price is the game's cardUpgradeMatrix row that the client shows for the card.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks
{
    public static partial class GameSparksStandInService
    {
        static readonly string[] RarityColumns = { "common", "rare", "epic", "special" };

        static partial void AddDeckHandlers()
        {
            EventHandlers["CC_UpdateSkinIndex"] = UpdateSkinIndex;
            EventHandlers["CC_UpgradeCardSimple"] = UpgradeCard;
        }

        static Dictionary<string, object> Card(string cardId)
        {
            return Value((Dictionary<string, object>)Profile["cardCollection"], cardId) as Dictionary<string, object>;
        }

        static int Int(object value)
        {
            return Convert.ToInt32(value ?? 0, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The rows of one of the game's data tables (Assets/DataTable).</summary>
        static List<Dictionary<string, object>> Table(string name)
        {
            string json = File.ReadAllText(Path.Combine(Application.dataPath, "DataTable", name + ".json"));
            return ((List<object>)GSJson.Parse(json, false)).Cast<Dictionary<string, object>>().ToList();
        }

        /// <summary>Sets a currency (1 soft, 2 hard) in the account and in the profile the client uploaded.</summary>
        static void SetCurrency(int currency, int amount)
        {
            Record["currency" + currency] = amount;
            Profile[currency == 1 ? "softCurrency" : "hardCurrency"] = amount;
        }

        static int Currency(int currency)
        {
            return Int(Value(Profile, currency == 1 ? "softCurrency" : "hardCurrency") ?? Field("currency" + currency));
        }

        static Dictionary<string, object> UpdateSkinIndex(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> card = Card(Value(attributes, "cardID") as string);
            if (card == null)
            {
                return Script("ERROR_MSG", "Card not owned.");
            }
            card["skinIndex"] = Int(Value(attributes, "skinIndex"));
            return Script(null, null);
        }

        /// <summary>The card's next level costs the cardUpgradeMatrix row at its level among the rows its rarity has
        /// an amount in; the cards and soft currency are taken and the row's XP given.</summary>
        static Dictionary<string, object> UpgradeCard(Dictionary<string, object> attributes)
        {
            string cardId = Value(attributes, "cardId") as string;
            Dictionary<string, object> card = Card(cardId);
            Dictionary<string, object> unit = Table("unitData").FirstOrDefault(u => (u["uniqueID"] as string) == cardId);
            if (card == null || unit == null || Int(unit["rarity"]) < 0)
            {
                return Script("ERROR_MSG", "Card can't be upgraded.");
            }
            string column = RarityColumns[Int(unit["rarity"])];
            List<Dictionary<string, object>> rows = Table("cardUpgradeMatrix").Where(r => Int(Value(r, column + "_Amount")) > 0).ToList();
            int level = Int(card["level"]);
            if (level >= rows.Count)
            {
                return Script("ERROR_MSG", "Card is at its top level.");
            }
            int cardCost = Int(rows[level][column + "_Amount"]);
            int scCost = Int(rows[level][column + "_Gold"]);
            if (Int(card["owned"]) < cardCost || Currency(1) < scCost)
            {
                return Script("ERROR_MSG", "Not enough cards or currency.");
            }
            card["level"] = level + 1;
            card["owned"] = Int(card["owned"]) - cardCost;
            SetCurrency(1, Currency(1) - scCost);
            Profile["xp"] = Int(Profile["xp"]) + Int(rows[level][column + "_XP"]);
            Dictionary<string, object> answer = Script("updatedCardCollectionEntry", card);
            ((Dictionary<string, object>)answer["scriptData"])["newXPAmount"] = Profile["xp"];
            ((Dictionary<string, object>)answer["scriptData"])["newSCAmount"] = Currency(1);
            return answer;
        }
    }
}
