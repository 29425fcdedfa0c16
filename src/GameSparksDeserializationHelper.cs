/*
 * Builds news items from incoming GameSparks data, either a team chat message or a
 * dictionary-shaped object, and passes each through a shared step that inspects the body. A body
 * starting with "{" is treated as JSON and replaced by a news item subtype chosen by its "type"
 * field. That subtype inherits the original registration time and id. Any other body stays a plain
 * clan chat message.
 */
using System.Collections.Generic;
using GameSparks.Api.Messages;

public class GameSparksDeserializationHelper {
	/// <summary>
	/// The sender becomes the header and the text the body; because chat messages also go through
	/// the shared step, JSON sent as chat text becomes a typed item too.
	/// </summary>
	public static NewsItem GetNewsItemFromTeamChatMessage(TeamChatMessage message) {
		NewsItem newsItem = new NewsItem();
		newsItem.header = message.Who;
		newsItem.body = message.Message;
		newsItem.newsType = NewsItemType.ClanChatMesasge;
		newsItem = UpdateIfSpecificNewsItemType(newsItem);
		
		return newsItem;
	}

	public static NewsItem GetNewsItemFromObject(object serializedObject) {
		// The as-cast yields null when the object is not a string-keyed dictionary.
		Dictionary<string, object> receivedDataDict = serializedObject as Dictionary<string, object>;
		NewsItem newsItem = GameDataLoader.DictionaryToObject<NewsItem>(receivedDataDict);
		newsItem = UpdateIfSpecificNewsItemType(newsItem);

		return newsItem;
	}
	
	private static NewsItem UpdateIfSpecificNewsItemType(NewsItem newsItem) {
		// Only the first character is checked, so any body beginning with a brace is attempted as
		// JSON; a null body goes straight to the chat-message branch.
		if(newsItem.body != null && newsItem.body.StartsWith("{")) {

			Dictionary<object, object> deserialized = null;
			// Parse exceptions are swallowed, so malformed JSON leaves deserialized null and the
			// item falls back to a chat message.
			try {
				deserialized = Stratosphere.JsonWrapper.DeserializeObject<Dictionary<object, object>>(newsItem.body);
			} catch (System.Exception) {
			}
			if(deserialized == null) {
				newsItem.newsType = NewsItemType.ClanChatMesasge;
				return newsItem;
			}
			
			if(deserialized.ContainsKey ("type")) {
				NewsItem returnItem = null;

				// The type value is compared in its string form, so the names must match exactly,
				// including case.
				var deserializedType = deserialized["type"].ToString();

				// The first five types are deserialized straight into their class by JsonWrapper;
				// the later ones are created empty and fill themselves through their own
				// Deserialize method on the same body.
				if(deserializedType == "ClanFriendlyBattleRequest") {
					returnItem = Stratosphere.JsonWrapper.DeserializeObject<ClanNewsFriendlyBattleRequest>(newsItem.body);
				} else if(deserializedType == "ClanSharedReplayEntry") {
					returnItem = Stratosphere.JsonWrapper.DeserializeObject<ClanShareReplayEntryData>(newsItem.body);
				} else if(deserializedType == "ClanCardGift") {
					returnItem = Stratosphere.JsonWrapper.DeserializeObject<ClanNewsGiftItem>(newsItem.body);
				} else if(deserializedType == "KickClanMember") {
					returnItem = Stratosphere.JsonWrapper.DeserializeObject<ClanNewsKick>(newsItem.body);			
				} else if(deserializedType == "ClanXP") {
					returnItem = Stratosphere.JsonWrapper.DeserializeObject<ClanNewsXP>(newsItem.body);
				} else if(deserializedType == "GeneralClanUpdate") {
					returnItem = new ClanNewsGeneralClanUpdate().Deserialize(newsItem.body);
				} else if(deserializedType == "ClanLevelUp") {
					returnItem = new ClanNewsLevelUp().Deserialize(newsItem.body);
				} else if(deserializedType == "ClanFarmUpdate") {
					returnItem = new ClanNewsFarmUpdate().Deserialize(newsItem.body);
				} else if(deserializedType == "ClanFarmUpgraded") {
					returnItem = new ClanNewsFarmUpgraded().Deserialize(newsItem.body);
				} else if (deserializedType == "ClanRoleUpdated") {
					returnItem = new ClanNewsRoleUpdated().Deserialize(newsItem.body);
				} else if (deserializedType == "ClanPlayerJoined") {
					returnItem = new ClanNewsPlayerJoined().Deserialize(newsItem.body);
				} else if (deserializedType == "ClanPlayerLeft") {
					returnItem = new ClanNewsPlayerLeft().Deserialize(newsItem.body);
				} else if (deserializedType == "ClanSeasonRank") {
					returnItem = new ClanNewsSeasonRank().Deserialize(newsItem.body);
				} else if (deserializedType == "ClanDonation") {
					returnItem = new ClanNewsDonation().Deserialize(newsItem.body);
				} else if (deserializedType == "ClanLegendaryCard") {
					returnItem = new ClanNewsLegendaryCard().Deserialize(newsItem.body);			
				} else {
					// For an unknown type, returnItem stays null, so the method returns null
					// rather than the original item.
					UnityEngine.Debug.LogError("GameSparksDeserializationHelper: Returned type is currently unhandled! Type: " + deserialized["type"]);
				}

				//now update the returnItem with the common data
				if(returnItem != null) {
					// The subtype is read only from the body, so the registration time and id are
					// copied over from the outer item.
					returnItem.registerTime = newsItem.registerTime;
					returnItem.id = newsItem.id;
				}
				
				return returnItem;
			} else {
				//no type identifier -> cardgift
				var returnItem = Stratosphere.JsonWrapper.DeserializeObject<ClanNewsGiftItem>(newsItem.body);
				returnItem.newsType = NewsItemType.ClanCardGift;
				returnItem.registerTime = newsItem.registerTime;
				returnItem.id = newsItem.id;

				return returnItem;
			}
			
		} else {
			//default to clan chat message
			newsItem.newsType = NewsItemType.ClanChatMesasge;
			
			return newsItem;
		}
	}
}
