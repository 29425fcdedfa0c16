// Stand-in for the game's GameSparks server (outside service): the store's events. Prices are the game's data
// tables' (the client sends only what it buys): a daily card costs its cardStore priceSC, raised by
// GlobalVariables' cardPrizeIncreaseFaktor times that price for each copy bought that day (the store status);
// a bundle and a special offer cost their rows' prices (a box offer's box is opened by the client). What a purchase
// changes is kept in the player's record.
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
        static partial void AddStoreHandlers()
        {
            EventHandlers.Add("CC_BuyStoreCards", BuyStoreCards);
            EventHandlers.Add("CC_PurchaseSCBundle", PurchaseSoftCurrencyBundle);
            EventHandlers.Add("CC_BuySpecialOffer", BuySpecialOffer);
        }

        /// <summary>Cards of the daily store: each copy costs the card store table's price plus the increase factor
        /// times that price for every copy bought before it that day, the sum rounded as the client shows it.</summary>
        static Dictionary<string, object> BuyStoreCards(Dictionary<string, object> attributes)
        {
            string cardId = Value(attributes, "cardId") as string;
            int amount = Convert.ToInt32(Value(attributes, "amount"));
            int price = Convert.ToInt32(Value(StoreTableRow("cardStore", "unitDataID", cardId), "priceSC"));
            float factor = Convert.ToSingle(Value(StoreTableRow("GlobalVariables", "uniqueID", "cardPrizeIncreaseFaktor"), "Value"), System.Globalization.CultureInfo.InvariantCulture);
            int bought = Convert.ToInt32(Value((Dictionary<string, object>)StoreStatus(attributes)["cardPurchases"], cardId) ?? 0);
            float sum = 0;
            for (int i = bought; i < bought + amount; i++)
            {
                sum += price + factor * price * i;
            }
            int cost = (int)(sum + 0.5f);
            Dictionary<string, object> answer = Script("newSCAmount", StoreAddCurrency(-cost, 0)[0]);
            Dictionary<string, object> scriptData = (Dictionary<string, object>)answer["scriptData"];
            scriptData["updatedCardCollection"] = new Dictionary<string, object> { { cardId, StoreAddCards(cardId, amount) } };
            scriptData["scCosts"] = cost;
            return answer;
        }

        /// <summary>Soft currency for hard currency, as the bundle's table row prices it.</summary>
        static Dictionary<string, object> PurchaseSoftCurrencyBundle(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> bundle = StoreTableRow("softCurrencyBundleData", "uniqueID", Value(attributes, "bundleID"));
            int amount = Convert.ToInt32(Value(bundle, "amount"));
            int priceHC = Convert.ToInt32(Value(bundle, "priceHC"));
            StoreAddCurrency(amount, -priceHC);
            return Script("result", new Dictionary<string, object> { { "success", true }, { "amount", amount }, { "priceHC", priceHC } });
        }

        /// <summary>An offer of the special offer table: its price is spent, a card offer's cards added, and the offer is
        /// kept as bought. A box offer's id is a reward row whose box the client opens itself; its answer holds a
        /// card the player holds, unchanged, as the client reads one.</summary>
        static Dictionary<string, object> BuySpecialOffer(Dictionary<string, object> attributes)
        {
            string offerId = Value(attributes, "specialOfferId") as string;
            Dictionary<string, object> offer = StoreTableRow("specialOfferData", "uniqueID", offerId);
            int[] balances = StoreAddCurrency(-Convert.ToInt32(Value(offer, "priceSC")), -Convert.ToInt32(Value(offer, "priceHC")));
            List<object> bought = List("boughtSpecialOffers");
            bought.Add(offerId);
            Record["boughtSpecialOffers"] = bought;
            Dictionary<string, object> answer = Script("updatedSCAmount", balances[0]);
            Dictionary<string, object> scriptData = (Dictionary<string, object>)answer["scriptData"];
            scriptData["updatedHCAmount"] = balances[1];
            scriptData["updatedCollectionEntry"] = Equals(Value(offer, "type"), "card") ? StoreAddCards(Value(offer, "id") as string, Convert.ToInt32(Value(offer, "amount")))
                : ((Dictionary<string, object>)Value((Dictionary<string, object>)Field("custom"), "cardCollection")).Values.First();
            scriptData["updatedBoughtSpecialOffers"] = bought;
            return answer;
        }

        /// <summary>Adds to the player's soft and hard currency (a negative amount spends) and answers both balances. The
        /// profile's balance is the one the client reads, the account's where the profile holds none.</summary>
        static int[] StoreAddCurrency(int sc, int hc)
        {
            Dictionary<string, object> profile = (Dictionary<string, object>)Field("custom");
            return new[] { StoreAddBalance(profile, "softCurrency", "currency1", sc), StoreAddBalance(profile, "hardCurrency", "currency2", hc) };
        }

        static int StoreAddBalance(Dictionary<string, object> profile, string profileKey, string accountKey, int amount)
        {
            int balance = Convert.ToInt32(Value(profile, profileKey) ?? 0);
            balance = (balance != 0 ? balance : Convert.ToInt32(Field(accountKey) ?? 0)) + amount;
            profile[profileKey] = balance;
            Record[accountKey] = balance;
            return balance;
        }

        /// <summary>Adds cards to the player's collection entry of that unit (a new entry at level 1) and answers it.</summary>
        static Dictionary<string, object> StoreAddCards(string cardId, int amount)
        {
            Dictionary<string, object> collection = (Dictionary<string, object>)Value((Dictionary<string, object>)Field("custom"), "cardCollection");
            Dictionary<string, object> entry = Value(collection, cardId) as Dictionary<string, object>
                ?? new Dictionary<string, object> { { "uniqueID", cardId }, { "level", 1 }, { "owned", 0 }, { "skinIndex", 0 } };
            entry["owned"] = Convert.ToInt32(Value(entry, "owned") ?? 0) + amount;
            collection[cardId] = entry;
            return entry;
        }

        /// <summary>The first row of a game data table (Assets/DataTable/name.json) whose key holds that value.</summary>
        static Dictionary<string, object> StoreTableRow(string table, string key, object value)
        {
            foreach (object row in (List<object>)GSJson.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "DataTable", table + ".json")), false))
            {
                if (Equals(Value((Dictionary<string, object>)row, key), value))
                {
                    return (Dictionary<string, object>)row;
                }
            }
            return null;
        }
    }
}
