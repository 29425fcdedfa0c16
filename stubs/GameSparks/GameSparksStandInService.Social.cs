// Stand-in for the game's GameSparks server (outside service): the social area's events (ladder, player
// profiles, achievement steps, the inbox and the clan city), answered from the one player's record.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks
{
    /// <summary>
    /// The clan city reads the record's "clan" (ClanData's layout, with its "buildingPlots"), "clanStore"
    /// (ClanStoreData's layout) and "clanBarracks" (ClanBarracks' layout). The season and the NPCs of the
    /// ladder are server data: the record's "answers" hold them (CC_GetSeasonInfo, CC_GetNPCLeaderboard).
    /// </summary>
    public static partial class GameSparksStandInService
    {
        static partial void AddSocialHandlers()
        {
            EventHandlers["CC_GetTrophiesLeaderboard"] = SocialTrophiesLeaderboard;
            // Profiles (the player's own and the seed's players) are answered by the clan area's CC_GetPlayerProfile.
            EventHandlers["CC_CollectAchievementStep"] = SocialCollectAchievementStep;
            EventHandlers["CC_GetInbox"] = a => Script("result", new Dictionary<string, object> { { "mails", SocialMails(false) } });
            EventHandlers["CC_ClaimInboxItem"] = SocialClaimInboxItem;
            EventHandlers["CC_DeleteInboxItem"] = a => SocialMarkMail(a, "deleted");
            EventHandlers["CC_UnlockClanFarm"] = SocialUnlockClanFarm;
            EventHandlers["CC_HarvestClanFarm"] = a => SocialFarmAnswer(a);
            EventHandlers["CC_RushClanFarm"] = a => SocialFarmAnswer(a);
            EventHandlers["CC_DonateClanCurrency"] = a => SocialClan() == null ? Error("clan", "NOT_IN_CLAN")
                : Script("result", new Dictionary<string, object> { { "donationID", Value(a, "donationID") } });
            EventHandlers["CC_GetClanStoreData"] = a => Script("result", SocialStoreAnswer());
            EventHandlers["CC_PurchaseClanStoreItem"] = SocialPurchaseClanStoreItem;
            EventHandlers["CC_GetClanBarracks"] = a => Script("result", new Dictionary<string, object> { { "barracks", Field("clanBarracks") } });
            EventHandlers["CC_UpdateClanDeck"] = SocialUpdateClanDeck;
            EventHandlers["CC_UpgradeClanCard"] = SocialUpgradeClanCard;
        }

        /// <summary>The ladder holds the one player the service knows, ranked first; the social ladder is the same list.</summary>
        static Dictionary<string, object> SocialTrophiesLeaderboard(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> profile = Field("custom") as Dictionary<string, object> ?? new Dictionary<string, object>();
            Dictionary<string, object> clan = SocialClan();
            Dictionary<string, object> entry = new Dictionary<string, object>
            {
                { "UserName", Value(profile, "username") },
                { "Rank", 1 },
                { "trophies", Value(profile, "trophies") ?? 0 },
                { "xp", Value(profile, "xp") ?? 0 },
                { "playerId", Field("playerId") },
                { "clanName", clan == null ? null : Value(clan, "clanName") }
            };
            return Script("result", new Dictionary<string, object> { { "leaderboard", new List<object> { entry } } });
        }

        /// <summary>Keeps the collected step and grants the reward and XP the client sends with it.</summary>
        static Dictionary<string, object> SocialCollectAchievementStep(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> step = ReadObject(Value(attributes, "data") as string);
            string key = step == null ? null : Value(step, "AchievementKey") as string;
            if (key == null)
            {
                return Script("ERROR_MSG", "No achievement step.");
            }
            Dictionary<string, object> steps = Field("collectedSteps") as Dictionary<string, object> ?? new Dictionary<string, object>();
            steps[key] = Value(step, "AchievementStep");
            Record["collectedSteps"] = steps;
            SocialGrant("hardCurrency", "currency2", Convert.ToInt32(Value(step, "RewardAmount") ?? 0));
            SocialGrant("xp", null, Convert.ToInt32(Value(step, "XPAmount") ?? 0));
            return Script(null, null);
        }

        /// <summary>Adds an amount the client sent to a profile field (and to the account currency that backs it).</summary>
        static void SocialGrant(string profileField, string currency, int amount)
        {
            Dictionary<string, object> profile = Field("custom") as Dictionary<string, object>;
            if (profile != null)
            {
                profile[profileField] = Convert.ToInt32(Value(profile, profileField) ?? 0) + amount;
            }
            if (currency != null)
            {
                Record[currency] = Convert.ToInt32(Field(currency) ?? 0) + amount;
            }
        }

        static List<object> SocialMails(bool withDeleted)
        {
            List<object> mails = new List<object>();
            foreach (object item in List("inbox"))
            {
                Dictionary<string, object> mail = item as Dictionary<string, object>;
                if (mail != null && (withDeleted || !true.Equals(Value(mail, "deleted"))))
                {
                    mails.Add(mail);
                }
            }
            return mails;
        }

        static Dictionary<string, object> SocialMail(Dictionary<string, object> attributes)
        {
            foreach (object item in SocialMails(false))
            {
                Dictionary<string, object> mail = (Dictionary<string, object>)item;
                Dictionary<string, object> id = Value(mail, "_id") as Dictionary<string, object>;
                if (id != null && Equals(Value(id, "$oid"), Value(attributes, "mailID")))
                {
                    return mail;
                }
            }
            return null;
        }

        static Dictionary<string, object> SocialMarkMail(Dictionary<string, object> attributes, string flag)
        {
            Dictionary<string, object> mail = SocialMail(attributes);
            if (mail == null)
            {
                return Script("result", new Dictionary<string, object> { { "error", "MAIL_NOT_FOUND" } });
            }
            mail["read"] = true;
            mail[flag] = true;
            return Script("result", mail);
        }

        /// <summary>Marks the mail claimed and gives its reward by the reward table's row: currency, cards or a skin
        /// into the record, a box as its id (with the mail's arena level, or 1, where the row says so) for the client
        /// to open. A mail claimed before answers the script's error.</summary>
        static Dictionary<string, object> SocialClaimInboxItem(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> mail = SocialMail(attributes);
            if (mail != null && true.Equals(Value(mail, "claimed")))
            {
                return Script("result", new Dictionary<string, object> { { "error", "ALREADY_CLAIMED" } });
            }
            Dictionary<string, object> answer = SocialMarkMail(attributes, "claimed");
            Dictionary<string, object> reward = mail == null ? null : Table("rewardData").Find(r => Equals(r["uniqueID"], Value(mail, "rewardID")));
            string type = reward == null ? null : reward["type"] as string;
            string itemID = reward == null ? null : reward["itemID"] as string;
            int amount = reward == null ? 0 : Int(reward["amount"]);
            if (type == "sc" || type == "hc")
            {
                SetCurrency(type == "sc" ? 1 : 2, Currency(type == "sc" ? 1 : 2) + amount);
            }
            else if (type == "card")
            {
                Dictionary<string, object> cards = (Dictionary<string, object>)Profile["cardCollection"];
                Dictionary<string, object> card = Value(cards, itemID) as Dictionary<string, object>
                    ?? new Dictionary<string, object> { { "uniqueID", itemID }, { "level", 1 }, { "owned", 0 }, { "skinIndex", 0 } };
                card["owned"] = Int(Value(card, "owned")) + amount;
                cards[itemID] = card;
            }
            else if (type == "skin")
            {
                List<object> skins = Value(Profile, "ownedSkins") as List<object> ?? new List<object>();
                skins.Add(itemID);
                Profile["ownedSkins"] = skins;
            }
            else if (type == "lb" || type == "plb")
            {
                string arena = Value(mail, "arenaLevel") as string;
                answer = Script("result", new Dictionary<string, object>(mail)
                {
                    ["luckyBoxID"] = itemID + (true.Equals(reward["useArenaLevel"]) ? (string.IsNullOrEmpty(arena) ? "1" : arena) : "")
                });
            }
            return answer;
        }

        static Dictionary<string, object> SocialClan()
        {
            return Field("clan") as Dictionary<string, object>;
        }

        static Dictionary<string, object> SocialFarm(string farmID, int plotIndex)
        {
            Dictionary<string, object> clan = SocialClan();
            List<object> plots = clan == null ? null : Value(clan, "buildingPlots") as List<object>;
            for (int i = 0; plots != null && i < plots.Count; i++)
            {
                Dictionary<string, object> plot = plots[i] as Dictionary<string, object>;
                if (plot != null && (i == plotIndex || (farmID != null && Equals(Value(plot, "farmID"), farmID))))
                {
                    return plot;
                }
            }
            return null;
        }

        /// <summary>Harvest and rush answer the farm as the record holds it: what they yield and cost is the server's rule.</summary>
        static Dictionary<string, object> SocialFarmAnswer(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> farm = SocialFarm(Value(attributes, "farmID") as string, -1);
            return farm == null ? Error("farmID", "NOT_FOUND") : Script("result", farm);
        }

        /// <summary>Keeps the farm type the client chose for the plot (type 0 asks for an upgrade and changes no type).</summary>
        static Dictionary<string, object> SocialUnlockClanFarm(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> plot = SocialFarm(null, Convert.ToInt32(Value(attributes, "plotIndex")));
            if (plot == null)
            {
                return Error("plotIndex", "NOT_FOUND");
            }
            int farmType = Convert.ToInt32(Value(attributes, "farmType"));
            if (farmType != 0)
            {
                plot["farmType"] = farmType;
            }
            plot["isChangingType"] = (Value(attributes, "isChangingType") as string) == "1";
            return Script("result", plot);
        }

        static Dictionary<string, object> SocialStoreAnswer()
        {
            Dictionary<string, object> answer = new Dictionary<string, object>();
            if (Field("clanStore") != null)
            {
                answer["storeData"] = Field("clanStore");
            }
            return answer;
        }

        /// <summary>Counts the purchase in the store's item status and answers the store and the balances as the
        /// record holds them; prices are the server's rule.</summary>
        static Dictionary<string, object> SocialPurchaseClanStoreItem(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> store = Field("clanStore") as Dictionary<string, object>;
            string itemID = Value(attributes, "storeItemID") as string;
            if (store == null || itemID == null)
            {
                return Error("storeItemID", "NOT_FOUND");
            }
            Dictionary<string, object> status = Value(store, "itemStatus") as Dictionary<string, object> ?? new Dictionary<string, object>();
            Dictionary<string, object> item = Value(status, itemID) as Dictionary<string, object> ?? new Dictionary<string, object>();
            item["purchaseCount"] = Convert.ToInt32(Value(item, "purchaseCount") ?? 0) + 1;
            status[itemID] = item;
            store["itemStatus"] = status;
            Dictionary<string, object> answer = SocialStoreAnswer();
            answer["balance"] = new Dictionary<string, object> { { "sc", Field("currency1") ?? 0 }, { "hc", Field("currency2") ?? 0 } };
            answer["cost"] = new Dictionary<string, object> { { "sc", 0 }, { "hc", 0 } };
            return Script("result", answer);
        }

        static Dictionary<string, object> SocialUpdateClanDeck(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> barracks = Field("clanBarracks") as Dictionary<string, object>;
            Dictionary<string, object> hand = barracks == null ? null : Value(barracks, "hand") as Dictionary<string, object>;
            List<object> units = hand == null ? null : Value(hand, "unitIDs") as List<object>;
            int slot = Convert.ToInt32(Value(attributes, "slotIndex"));
            if (units == null || slot < 0 || slot >= units.Count)
            {
                return Error("slotIndex", "INVALID");
            }
            units[slot] = Value(attributes, "cardID");
            return Script("result", barracks);
        }

        /// <summary>Raises the clan card the client names by one level; its cost is the server's rule.</summary>
        static Dictionary<string, object> SocialUpgradeClanCard(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> barracks = Field("clanBarracks") as Dictionary<string, object>;
            Dictionary<string, object> cards = barracks == null ? null : Value(barracks, "cardCollection") as Dictionary<string, object>;
            Dictionary<string, object> card = cards == null ? null : Value(cards, Value(attributes, "cardID") as string) as Dictionary<string, object>;
            if (card == null)
            {
                return Error("cardID", "NOT_OWNED");
            }
            card["level"] = Convert.ToInt32(Value(card, "level") ?? 0) + 1;
            return Script("result", new Dictionary<string, object> { { "cardInfo", card } });
        }
    }
}
