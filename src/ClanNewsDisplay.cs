/*
 * Builds and maintains the clan chat feed in a scroll view. Initialise shows a loading overlay,
 * requests the stored history (returned to DisplayNewsItems) and registers AddMessageToList once
 * as the live listener. History and live messages both pass through AddMessageToList, which drops
 * nulls and already-seen IDs and picks a row type from the news type. Gift and friendly battle
 * rows are tracked per owner so later messages update them, and rows without a registerTime are
 * treated as temporary and replaced on the next history load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanNewsDisplay : MonoBehaviour
{
    [SerializeField]
    private ScrollRectEx scrollRect;
    [SerializeField]
    private Transform scrollerContent;
    [SerializeField]
    private GameObject loadingOverlay;
    [SerializeField]
    private NewsEntryHandler newsPrefab;
    [SerializeField]
    private NewsEntryHandler systemMessagePrefab;
    [SerializeField]
    private GiftItemNewsEntry giftPrefab;
    [SerializeField]
    private FriendlyBattleRequestNewsEntry friendlyBattleRequestPrefab;
    [SerializeField]
    private ClanShareReplayNewsEntry clanShareReplayNewsEntry;

    /// <summary>
    /// Live gift rows, at most one per owner, so a new message from the same owner updates or
    /// replaces the existing row.
    /// </summary>
    List<GiftItemNewsEntry> giftMessages = new List<GiftItemNewsEntry>();
    /// <summary>
    /// Friendly battle rows; lookups match only active requests.
    /// </summary>
    List<FriendlyBattleRequestNewsEntry> battleRequests = new List<FriendlyBattleRequestNewsEntry>();

	/// <summary>
	/// IDs already handled. AddMessageToList drops any repeat, whether it comes from history or
	/// from the live listener.
	/// </summary>
	List<string> clanMessagesIDsCached = new List<string>();

    /// <summary>
    /// Stops Initialise from registering AddMessageToList with the backend more than once.
    /// </summary>
    private bool bRegisteredListener;

    /// <summary>
    /// False until the first history load finishes. Until then, own gift updates are applied
    /// silently and SpawnNewsEntry does not scroll.
    /// </summary>
    bool finishedInitChat = false;

    private void OnEnable()
    {
        // Invoke finds ScrollToBottom by name, so renaming that method breaks these calls without
        // any compile error.
        Invoke("ScrollToBottom", 0.49f);
    }

	public void Initialise()
	{
        if(loadingOverlay == null)
        {
            Debug.LogWarning("Couldnt Init Clan News");
            return;
        }

		loadingOverlay.SetActive(true);

        // Only battle request tracking is reset here; gift rows and the ID cache are kept.
        battleRequests.Clear();

        GlobalAppData.instance.RequestClanNewsItems(DisplayNewsItems);


        if (!bRegisteredListener)
        {
	        GlobalAppData.instance.GetBackendManager().RegisterClanNewsListener(AddMessageToList);
	        bRegisteredListener = true;
        }
	}

	void OnDestroy()
	{
		if (GlobalAppData.instance)
		{
            GlobalAppData.instance.GetBackendManager().UnRegisterClanNewsListener(AddMessageToList);
		}

		bRegisteredListener = false;
	}

	public void AddMessageToList(NewsItem news)
	{
		if (news == null) return;

		// The ID is recorded before the type switch, so even ignored types and empty messages are
		// never processed a second time.
		if (clanMessagesIDsCached.Contains(news.id)) return;

		clanMessagesIDsCached.Add(news.id);

		switch (news.newsType)
		{
		    case NewsItemType.ClanCardGift:
		        {
		            ClanNewsGiftItem giftItem = (ClanNewsGiftItem)news;
                    // Only the recipient reloads the profile. Its row counts up visibly only for
                    // live messages that arrive after the history has loaded.
                    if(giftItem.ownerID == GlobalAppData.MyProfile.userID)
                    {
                        AlmeliaUtility.ReloadProfile(() => { });

                        SpawnGiftMessage(giftItem, finishedInitChat);
                    }
                    else
                    {
                        SpawnGiftMessage(giftItem, false);
                    }
		        }
		        break;
            case NewsItemType.ClanFriendlyBattleRequest:
                ClanNewsFriendlyBattleRequest friendlyBattleUpdate = (ClanNewsFriendlyBattleRequest)news;
                SpawnFriendlyBattleRequest(friendlyBattleUpdate);
		        break;

            // XP and farm update messages produce no row.
            case NewsItemType.ClanXP:
                break;

            case NewsItemType.ClanChatMesasge:
				SpawnNewsMessage(news);
                break;

            case NewsItemType.ClanShareReplay:
                ClanShareReplayEntryData shareReplay = (ClanShareReplayEntryData)news;
                SpawnShareReplayEntry(shareReplay);
                break;
            
			case NewsItemType.KickClanMember:
            case NewsItemType.ClanLevelUp:
            case NewsItemType.ClanUpdate:
			case NewsItemType.ClanFarmUpgraded:
            case NewsItemType.ClanRoleUpdated:
            case NewsItemType.ClanPlayerJoined:
            case NewsItemType.ClanPlayerLeft:
            case NewsItemType.ClanSeasonRank:
            case NewsItemType.ClanDonation:
            case NewsItemType.ClanLegendaryCard:
                // These notification types use the system message prefab instead of the chat
                // prefab.
                SpawnNewsMessage(news, true);
                break;

            case NewsItemType.ClanFarmUpdate:
                break;

            default: Debug.LogError("ClanNewsDisplay: Unhandled ClanMessageType: " + news.newsType.ToString() + "! Either add handling or don't allow this type of message in team chat history.");
                break;

        }


    }

    public void UpdateGiftNewsItem(ClanNewsGiftItem news)
    {
        
    }

    void DisplayNewsItems(List<NewsItem> newsEntries)
    {
        if (scrollerContent == null)
        {
            Debug.LogWarning("Couldnt Display News");
            return;
        }

        // Rows spawned without a registerTime were local placeholders. They are destroyed and
        // their IDs uncached so that stored copies in this reload are not rejected as duplicates.
        foreach(GameObject message in temporarelyMessage)
        {
            Destroy(message);
        }
        temporarelyMessage.Clear();

        foreach (string deleteId in temporarelyMessageIds)
        {
            if(clanMessagesIDsCached.Contains(deleteId))
            {
                clanMessagesIDsCached.Remove(deleteId);
            }
        }

        temporarelyMessageIds.Clear();

        if (newsEntries != null)
        {
            // Sorts by comparing the registerTime strings with the newest first, and Reverse then
            // makes it oldest first so rows are appended in time order. For example, "b" and "a"
            // sort to "b","a" and reverse to "a","b". A comparison that throws is logged and
            // treated as x before y.
            newsEntries.Sort((x, y) =>
            {
                try
                {
                    if (y.registerTime.CompareTo(x.registerTime) < 0)
                        return -1;
                    else if (y.registerTime.CompareTo(x.registerTime) > 0)
                        return 1;
                    else return 0;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return -1;
                }
            });

            newsEntries.Reverse();

            foreach(NewsItem entry in newsEntries )
            {
                AddMessageToList(entry);
            }
        }

        Invoke("ScrollToBottom", 0.1f);

		loadingOverlay.SetActive(false);

        // Set only after the history rows are added, so those rows are all handled as the initial
        // load.
        finishedInitChat = true;

	}

	/// <summary>
	/// Clears the rows, the ID cache and gift tracking; battle request tracking is cleared by
	/// Initialise instead.
	/// </summary>
	public void DeleteAllMessages()
	{
		int childCount = scrollerContent.childCount;

		if (childCount > 0)
		{
			for (int i = childCount - 1; i >= 0; i--)
			{
				Destroy(scrollerContent.GetChild(i).gameObject);
			}
		}


		clanMessagesIDsCached.Clear();
		giftMessages.Clear();
	}


    List<GameObject> temporarelyMessage = new List<GameObject>();
    List<string> temporarelyMessageIds = new List<string>();

	void SpawnNewsMessage(NewsItem news, bool isSystemMessage = false)
	{
		// Empty messages spawn nothing, though their ID stays cached.
		if (string.IsNullOrEmpty(news.GetMessageContent())) return;

		NewsEntryHandler item = null;
        if (isSystemMessage)
        {
            item = Instantiate<NewsEntryHandler>(systemMessagePrefab);
        }
        else
        {
            item = Instantiate<NewsEntryHandler>(newsPrefab); 
        }

		item.Initialise(news);
		item.gameObject.transform.position = Vector3.zero;
		item.gameObject.transform.SetParent(scrollerContent);
		item.transform.localScale = new Vector3(1f, 1f, 1f);

        // A missing registerTime marks the row as temporary so the next history load can replace
        // it.
        if (string.IsNullOrEmpty(news.registerTime)){
            temporarelyMessage.Add(item.gameObject);
            temporarelyMessageIds.Add(news.id);

            Invoke("ScrollToBottom", 0.1f);
        }
	}

	void SpawnGiftMessage(ClanNewsGiftItem news, bool silentCountUp)
	{
		news.header = news.ownerName;
        // At most one gift row per owner is tracked, because a new row is spawned only when this
        // lookup finds none.
        var prevGift = giftMessages.Find(x => x.OwnerID() == news.ownerID);
        if (prevGift != null)
		{
            if(prevGift.GiftItemData.active)
            {
                // A matching requestID updates the existing row in place and passes silentCountUp
                // along.
                if (news.requestID == prevGift.requestID)
                {
                    prevGift.Initialise(news, silentCountUp);
                }
                else
                {
                    // The replacement request takes the old entry's place.
                    Destroy(prevGift.gameObject);
                    giftMessages.Remove(prevGift);
                    // The old row is already out of giftMessages, so this call spawns a new row
                    // instead of recursing again.
                    SpawnGiftMessage(news, silentCountUp);
                }
            }
            else
            {
                // ignore not active gifts ("Donate again soon" preview)
            }
		}
		else
		{
            GiftItemNewsEntry item = SpawnNewsEntry<GiftItemNewsEntry>(news);
            item.requestID = news.requestID;
			giftMessages.Add(item);
			Invoke("ScrollToBottom", 0.49f);
		}
	}




    void SpawnFriendlyBattleRequest(ClanNewsFriendlyBattleRequest friendlyBattleRequest)
	{
		friendlyBattleRequest.header = friendlyBattleRequest.ownerName;
        // Only an active request from the same owner is reused; inactive rows stay in the list but
        // are never matched again.
        var prevRequest = battleRequests.Find(x => x.FriendlyBattleReqData.ownerID == friendlyBattleRequest.ownerID && x.FriendlyBattleReqData.active == true);
        if (prevRequest != null)
		{
            prevRequest.Initialise(friendlyBattleRequest);
		}
		else
		{
            FriendlyBattleRequestNewsEntry item = SpawnNewsEntry<FriendlyBattleRequestNewsEntry>(friendlyBattleRequest);
			battleRequests.Add(item);
			Invoke("ScrollToBottom", 0.49f);
        }
	}

    void SpawnShareReplayEntry(ClanShareReplayEntryData shareReplayEntry)
    {
        ClanShareReplayNewsEntry item = SpawnNewsEntry<ClanShareReplayNewsEntry>(shareReplayEntry);
        Invoke("ScrollToBottom", 0.49f);
    }


    T SpawnNewsEntry<T>(ITitledMessage newsItem) where T : NewsEntryHandler
    {
        // T must be exactly one of the three types below; for any other type the prefab stays
        // null.
        T prefab = null;
        var bHideDateTime = false;
        if (typeof(T) == typeof(FriendlyBattleRequestNewsEntry))
        {
            prefab = friendlyBattleRequestPrefab as T;
        }
        else if(typeof(T) == typeof(GiftItemNewsEntry))
        {
            prefab = giftPrefab as T;
            bHideDateTime = true;
        }
        else if(typeof(T) == typeof(ClanShareReplayNewsEntry))
        {
            prefab = clanShareReplayNewsEntry as T;
        }

        var entry = Instantiate<T>(prefab);
        entry.Initialise(newsItem);
        entry.gameObject.transform.position = Vector3.zero;
        entry.gameObject.transform.SetParent(scrollerContent);
        entry.transform.localScale = new Vector3(1f, 1f, 1f);

        // Gift rows skip temporary tracking and this scroll because SpawnGiftMessage scrolls
        // itself. newsItem must be a NewsItem for the registerTime check.
        if (!bHideDateTime){
            if (string.IsNullOrEmpty((newsItem as NewsItem).registerTime))
            {
                temporarelyMessage.Add(entry.gameObject);
            }

            if(finishedInitChat){
                 Invoke("ScrollToBottom", 0.49f);
            }
        }
        return entry;
    }

    void UpdateAtEndOfFrame()
    {
        // (0,0) is the bottom-left corner of the scrollable range.
        scrollRect.normalizedPosition = new Vector2(0, 0);
    }

    void ScrollToBottom()
    {
        // 0 is the bottom of the vertical range. Forcing the canvas update applies the change
        // without waiting for the next layout pass.
        scrollRect.verticalNormalizedPosition = 0.0f;
        Canvas.ForceUpdateCanvases();
    }
}
