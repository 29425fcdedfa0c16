// Stand-in for the game's GameSparks server (outside service): the social area's events (ladder, player
// profiles, achievement steps, the inbox and the clan city), answered from the one player's record.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks
{
    /// <summary>
    /// The clan city reads the record's "clan" (ClanData's layout, with its "buildingPlots"), "clanStore"
    /// (ClanStoreData's layout) and "clanBarracks" (ClanBarracks' layout). The season and the NPCs of the
    /// ladder are server data: the record's "answers" hold them (CC_GetSeasonInfo, CC_GetNPCLeaderboard).
    /// The clan city keeps the rules of the game's tables, as the client shows and checks them: a harvest yields
    /// what clanFarmDataMatrix's row has filled since the harvest timer; a donation is clanDonationData's row; a
    /// clan store item costs ClanStore's price and priceIncrease; a build costs the matrix row's upgCostSC and
    /// lasts its upgTime hours, and the farm takes the row's level once it is finished and starts filling (its harvest
    /// timer, as a harvest starts it); a rush skips an hour, ten hours or the rest (the build is finished at once)
    /// for one hard currency per GlobalVariables' clanUpgradeTimeSkipCost seconds; a clan card's
    /// upgrade costs the cardUpgradeMatrix row a player's card of that level takes, in the clan's cards and gold.
    /// A reward box (rewardData's "lb") opens as CC_OpenLuckyBox opens one.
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
            EventHandlers["CC_HarvestClanFarm"] = SocialHarvestClanFarm;
            EventHandlers["CC_RushClanFarm"] = SocialRushClanFarm;
            EventHandlers["CC_DonateClanCurrency"] = SocialDonateClanCurrency;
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

        /// <summary>The player's clan, its builds whose time is up finished: a farm takes the level of its build's row
        /// (as CC_UnlockClanFarm chose it: a type change keeps the level, any other build is the next level's) and its
        /// harvest timer starts when the build finished, as a harvest starts it.</summary>
        static Dictionary<string, object> SocialClan()
        {
            Dictionary<string, object> clan = Field("clan") as Dictionary<string, object>;
            foreach (Dictionary<string, object> plot in (clan == null ? null : Value(clan, "buildingPlots") as List<object>) ?? new List<object>())
            {
                string timer = Value(plot, "upgradeTimer") as string;
                if (!string.IsNullOrEmpty(timer) && DateTime.Parse(timer) <= DateTime.Now)
                {
                    plot["level"] = Int(plot["level"]) + (true.Equals(Value(plot, "isChangingType")) ? 0 : 1);
                    plot["isChangingType"] = false;
                    plot.Remove("upgradeTimer");
                    Dictionary<string, object> row = SocialFarmRow(Int(plot["farmType"]), Int(plot["level"]));
                    if (row != null)
                    {
                        plot["myHarvestTimer"] = DateTime.Parse(timer).ToUniversalTime().AddHours((double)Int(row["max"]) / Int(row["production"])).ToString("yyyy-MM-ddTHH:mm:ssZ");
                    }
                }
            }
            return clan;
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

        /// <summary>A rush of a farm's build (ClanFarmRushType: 1 an hour, 2 ten hours, 3 the rest), paid in the player's
        /// hard currency as the building popup prices it: those seconds over clanUpgradeTimeSkipCost. A rush that reaches
        /// the build's end finishes it now: the farm answered and pushed has its new level.</summary>
        static Dictionary<string, object> SocialRushClanFarm(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> farm = SocialFarm(Value(attributes, "farmID") as string, -1);
            string timer = farm == null ? null : Value(farm, "upgradeTimer") as string;
            if (string.IsNullOrEmpty(timer))
            {
                return Error("farmID", "NOT_FOUND");
            }
            int rushType = Int(Value(attributes, "rushType"));
            int left = (int)Math.Max(0, (DateTime.Parse(timer) - DateTime.Now).TotalSeconds);
            int seconds = rushType == 1 ? 3600 : rushType == 2 ? 36000 : left;
            object skipCost = Table("GlobalVariables").First(r => Equals(r["uniqueID"], "clanUpgradeTimeSkipCost"))["Value"];
            int cost = (int)(seconds / Convert.ToSingle(skipCost, System.Globalization.CultureInfo.InvariantCulture));
            if (Currency(2) < cost)
            {
                return Error("currency2", "NOT_ENOUGH");
            }
            SetCurrency(2, Currency(2) - cost);
            PushProfileUpdate("hardCurrency");
            farm["upgradeTimer"] = (seconds >= left ? DateTime.UtcNow : DateTime.Parse(timer).ToUniversalTime().AddSeconds(-seconds)).ToString("yyyy-MM-ddTHH:mm:ssZ");
            PushClanUpdate(SocialClan(), new Dictionary<string, object> { { "type", "ClanFarmUpdate" }, { "farmID", farm["farmID"] } }, false, "buildingPlots");
            return Script("result", farm);
        }

        /// <summary>The farm table's row of that level for a farm type (ClanFarmType's XP, gold and chest farms are
        /// "xp", "sc" and "card"; no type: the first row of that level).</summary>
        static Dictionary<string, object> SocialFarmRow(int farmType, int level)
        {
            string type = farmType >= 2 && farmType <= 4 ? new[] { "xp", "sc", "card" }[farmType - 2] : null;
            return Table("clanFarmDataMatrix").FirstOrDefault(r => Int(r["farmLevel"]) == level && (farmType == 0 || Equals(r["farmType"], type)));
        }

        /// <summary>The farm yields what it has filled, as the client counts it: max in max / production hours, until
        /// the harvest timer. A gold farm's yield is the player's soft currency, an XP farm's the player's XP (a chest
        /// farm's box is not rolled here); the clan gains the row's clanXPawarded and the timer starts a new fill.</summary>
        static Dictionary<string, object> SocialHarvestClanFarm(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> farm = SocialFarm(Value(attributes, "farmID") as string, -1);
            Dictionary<string, object> row = farm == null ? null : SocialFarmRow(Int(farm["farmType"]), Int(farm["level"]));
            if (row == null)
            {
                return Error("farmID", "NOT_FOUND");
            }
            double fillHours = (double)Int(row["max"]) / Int(row["production"]);
            string timer = Value(farm, "myHarvestTimer") as string;
            double leftHours = string.IsNullOrEmpty(timer) ? fillHours : Math.Max(0, (DateTime.Parse(timer) - DateTime.Now).TotalHours);
            int amount = (int)Math.Floor((fillHours - leftHours) * Int(row["production"]));
            if (Int(farm["farmType"]) == 3)
            {
                SetCurrency(1, Currency(1) + amount);
                PushProfileUpdate("softCurrency");
            }
            else if (Int(farm["farmType"]) == 2)
            {
                Profile["xp"] = Int(Value(Profile, "xp")) + amount;
                PushProfileUpdate("xp");
            }
            Dictionary<string, object> clan = SocialClan();
            clan["clanXP"] = Int(Value(clan, "clanXP")) + Int(row["clanXPawarded"]);
            farm["myHarvestTimer"] = DateTime.UtcNow.AddHours(fillHours).ToString("yyyy-MM-ddTHH:mm:ssZ");
            PushClanUpdate(clan, new Dictionary<string, object> { { "type", "ClanFarmUpdate" }, { "farmID", farm["farmID"] } }, false, "buildingPlots", "clanXP");
            return Script("result", farm);
        }

        /// <summary>Builds on the plot, paid from the clan's currency: a type chosen for an empty plot costs that type's
        /// level 1 row, a farm's new type (isChangingType) its row at the farm's level, an upgrade (type 0) the next
        /// level's first row, as the client shows them; the plot builds for the row's upgTime hours.</summary>
        static Dictionary<string, object> SocialUnlockClanFarm(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> clan = SocialClan();
            Dictionary<string, object> plot = SocialFarm(null, Int(Value(attributes, "plotIndex")));
            int farmType = Int(Value(attributes, "farmType"));
            bool changing = (Value(attributes, "isChangingType") as string) == "1";
            Dictionary<string, object> row = plot == null ? null
                : SocialFarmRow(farmType, farmType == 0 ? Int(plot["level"]) + 1 : changing ? Int(plot["level"]) : 1);
            if (row == null)
            {
                return Error("plotIndex", "NOT_FOUND");
            }
            int cost = Int(row["upgCostSC"]);
            if (Int(Value(clan, "clanCurrency")) < cost)
            {
                return Error("clanCurrency", "NOT_ENOUGH");
            }
            clan["clanCurrency"] = Int(clan["clanCurrency"]) - cost;
            if (farmType != 0)
            {
                plot["farmType"] = farmType;
            }
            plot["isChangingType"] = changing;
            plot["upgradeTimer"] = DateTime.UtcNow.AddHours(Int(row["upgTime"])).ToString("yyyy-MM-ddTHH:mm:ssZ");
            PushClanUpdate(clan, new Dictionary<string, object> { { "type", "ClanFarmUpdate" }, { "farmID", plot["farmID"] } }, false, "buildingPlots", "clanCurrency");
            return Script("result", plot);
        }

        /// <summary>A donation of the clan donation table: the player gives its donateSCAmount to the clan's currency,
        /// the clan gains its clanXP (the clan's news tells of it) and the player gets its reward's box.</summary>
        static Dictionary<string, object> SocialDonateClanCurrency(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> clan = SocialClan();
            Dictionary<string, object> row = Table("clanDonationData").FirstOrDefault(r => Equals(r["uniqueID"], Value(attributes, "donationID")));
            if (clan == null || row == null)
            {
                return Error("donationID", "NOT_FOUND");
            }
            int amount = Int(row["donateSCAmount"]);
            if (Currency(1) < amount)
            {
                // The client reads the refusal's BackendErrorCode (13: not enough currency).
                Dictionary<string, object> refusal = Error("currency1", "NOT_ENOUGH");
                refusal["scriptData"] = new Dictionary<string, object> { { "result", new Dictionary<string, object> { { "errorCode", 13 } } } };
                return refusal;
            }
            SetCurrency(1, Currency(1) - amount);
            PushProfileUpdate("softCurrency");
            clan["clanCurrency"] = Int(Value(clan, "clanCurrency")) + amount;
            clan["clanXP"] = Int(Value(clan, "clanXP")) + Int(row["clanXP"]);
            PushClanUpdate(clan, new Dictionary<string, object> { { "type", "ClanDonation" }, { "playerID", Field("playerId") }, { "playerName", PlayerName }, { "amount", amount } },
                true, "clanCurrency", "clanXP");
            return Script("result", new Dictionary<string, object> { { "donationID", row["uniqueID"] }, { "luckyBoxData", SocialRewardBox(row["reward"]) } });
        }

        /// <summary>The box a reward of the reward table gives, opened as CC_OpenLuckyBox opens one (null: no box).</summary>
        static object SocialRewardBox(object rewardId)
        {
            Dictionary<string, object> reward = Table("rewardData").FirstOrDefault(r => Equals(r["uniqueID"], rewardId));
            if (reward == null || !Equals(reward["type"], "lb"))
            {
                return null;
            }
            Dictionary<string, object> opened = EventHandlers["CC_OpenLuckyBox"](new Dictionary<string, object> { { "idBox", reward["itemID"] }, { "boxSlot", -1 } });
            return Value((Dictionary<string, object>)opened["scriptData"], "result");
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

        /// <summary>An item of the clan store table, up to timesOffered: it costs its price and priceIncrease for each
        /// one bought before, from the player's soft or hard currency (the clan's for "clanSC"), and gives the player
        /// its playerReward (that card, amount times; a box reward's box). The clan members' reward is not kept here.</summary>
        static Dictionary<string, object> SocialPurchaseClanStoreItem(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> store = Field("clanStore") as Dictionary<string, object>;
            Dictionary<string, object> clan = SocialClan();
            string itemID = Value(attributes, "storeItemID") as string;
            Dictionary<string, object> row = Table("ClanStore").FirstOrDefault(r => Equals(r["uniqueID"], itemID));
            if (store == null || clan == null || row == null)
            {
                return Error("storeItemID", "NOT_FOUND");
            }
            Dictionary<string, object> status = Value(store, "itemStatus") as Dictionary<string, object> ?? new Dictionary<string, object>();
            Dictionary<string, object> item = Value(status, itemID) as Dictionary<string, object> ?? new Dictionary<string, object>();
            int bought = Int(Value(item, "purchaseCount"));
            int price = Int(row["price"]) + bought * Int(row["priceIncrease"]);
            string currency = (string)row["currencyType"];
            int balance = currency == "clanSC" ? Int(Value(clan, "clanCurrency")) : Currency(currency == "hc" ? 2 : 1);
            if (bought >= Int(row["timesOffered"]) || balance < price)
            {
                return Error("storeItemID", "NOT_AVAILABLE");
            }
            if (currency == "clanSC")
            {
                clan["clanCurrency"] = balance - price;
                PushClanUpdate(clan, new Dictionary<string, object> { { "type", "GeneralClanUpdate" } }, false, "clanCurrency");
            }
            else
            {
                SetCurrency(currency == "hc" ? 2 : 1, balance - price);
            }
            item["purchaseCount"] = bought + 1;
            status[itemID] = item;
            store["itemStatus"] = status;
            Dictionary<string, object> answer = SocialStoreAnswer();
            string reward = (string)row["playerReward"];
            if (Equals(row["type"], "card"))
            {
                answer["updatedCardCollection"] = new Dictionary<string, object> { { reward, StoreAddCards(reward, Int(row["amount"])) } };
            }
            else
            {
                answer["luckyBoxData"] = SocialRewardBox(reward);
            }
            answer["balance"] = new Dictionary<string, object> { { "sc", Currency(1) }, { "hc", Currency(2) } };
            answer["cost"] = new Dictionary<string, object> { { "sc", currency == "sc" ? price : 0 }, { "hc", currency == "hc" ? price : 0 } };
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

        /// <summary>Raises the clan card the client names by one level, for what the card popup shows: its rarity's
        /// cardUpgradeMatrix row at the card's level, its cards from the clan card's and its gold from the clan's.</summary>
        static Dictionary<string, object> SocialUpgradeClanCard(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> clan = SocialClan();
            Dictionary<string, object> barracks = Field("clanBarracks") as Dictionary<string, object>;
            Dictionary<string, object> cards = barracks == null ? null : Value(barracks, "cardCollection") as Dictionary<string, object>;
            Dictionary<string, object> card = cards == null ? null : Value(cards, Value(attributes, "cardID") as string) as Dictionary<string, object>;
            Dictionary<string, object> unit = card == null ? null : Table("unitData").FirstOrDefault(u => Equals(u["uniqueID"], card["uniqueID"]));
            if (clan == null || unit == null || Int(unit["rarity"]) < 0)
            {
                return Error("cardID", "NOT_OWNED");
            }
            string column = RarityColumns[Int(unit["rarity"])];
            Dictionary<string, object> row = Table("cardUpgradeMatrix").Where(r => Int(Value(r, column + "_Amount")) > 0).ElementAtOrDefault(Int(Value(card, "level")));
            if (row == null || Int(Value(card, "owned")) < Int(row[column + "_Amount"]) || Int(Value(clan, "clanCurrency")) < Int(row[column + "_Gold"]))
            {
                return Error("cardID", "NOT_ENOUGH");
            }
            card["level"] = Int(Value(card, "level")) + 1;
            card["owned"] = Int(card["owned"]) - Int(row[column + "_Amount"]);
            clan["clanCurrency"] = Int(clan["clanCurrency"]) - Int(row[column + "_Gold"]);
            PushClanUpdate(clan, new Dictionary<string, object> { { "type", "GeneralClanUpdate" } }, false, "clanCurrency");
            return Script("result", new Dictionary<string, object> { { "cardInfo", card } });
        }
    }
}
