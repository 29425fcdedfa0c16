/*
 * Runs a two-tab popup for mail and news. Initialise asks for news and inbox data at the same time
 * and opens the mail tab. Each callback adds rows only for IDs not already shown, so the ID lists
 * kept across openings stop duplicates when the popup is reopened. A failed news load shows an
 * error popup whose answer either retries Initialise or closes.
 */
using GameSparks.Api.Requests;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NewsPopupHandler : MonoBehaviour
{

    const string typicalGamerURL = "https://www.youtube.com/user/examplechannel/";

    [SerializeField]
    GameObject mailView;
    [SerializeField]
    GameObject newsView;

    [SerializeField]
    Button mailButton;
    [SerializeField]
    Button newsButton;

    [SerializeField]
    Transform mailContent;
    [SerializeField]
    Transform newsContent;
    [SerializeField]
    Transform typicalGamerButton;

    [SerializeField]
    NewsEntryHandler newsEntryPrefab;
    [SerializeField]
    RewardedNewsEntryHandler rewardedNewsEntryHandler;

    /// <summary>
    /// mailList and newsList are never cleared, so rows added earlier stay and are not added again.
    /// </summary>
    List<NewsItem> newsItems = new List<NewsItem>();
    List<string> mailList = new List<string>();
    List<string> newsList = new List<string>();

    public void Initialise()
    {
        gameObject.SetActive(true);

        GlobalAppData.instance.RequestNewsData(NewsDataCallback);
        GlobalAppData.instance.GetBackendManager().GetInbox(InboxDataCallback);

        OnButtonPress(0);
    }

    void NewsDataCallback(bool bSuccess, List<NewsItem> news)
    {
        if (bSuccess)
        {
            newsItems = news;
            UpdatePopup();
        }
        else
        {
            // Datacheck failed.
            PopupData popupData = new PopupData
            {
                bCancel = true,
                headerText = StringUtility.GetLocalizedString("Err_header"),
                bodyText = StringUtility.GetLocalizedString("Err_dataLoadFailed"),
                callback = ErrorPopupCallback
            };
            if (GlobalAppData.instance != null)
            {
                GlobalAppData.instance.ShowPopup(popupData);
            }
        }
    }

    void InboxDataCallback(bool bSuccess, List<MailEntity> mails)
    {
        // Only a null list is ignored. bSuccess is not checked.
        if (mails == null)
        {
            return;
        }

        // soonest expiration time first!
        mails.Sort((x, y) => (DateTime.Compare(y.GetExpireTime(), x.GetExpireTime())));

        foreach (MailEntity mail in mails)
        {
            if (mailList.Contains(mail.GetID()))
            {
                continue;
            }

            NewsEntryHandler entry = null;
            // Mail of type "item" uses the rewarded row prefab. All other mail uses the plain news
            // row.
            if (mail.mailType == "item")
            {
                entry = Instantiate(rewardedNewsEntryHandler);
            }
            else
            {
                entry = Instantiate(newsEntryPrefab);
            }

            // The ID is recorded only when the row accepts the mail, so a rejected mail is tried
            // again on the next inbox load.
            if (entry.Initialise(mail))
            {
                // The parent is set with world position kept, then the local position and scale
                // are reset to the content's frame.
                entry.gameObject.transform.SetParent(mailContent, true);
                entry.gameObject.transform.localPosition = Vector3.zero;
                entry.transform.localScale = new Vector3(1, 1, 1);
                entry.transform.SetAsFirstSibling();
                mailList.Add(mail.GetID());
            }
        }
    }

    void ErrorPopupCallback(bool bConfirm)
    {
        // Confirm retries the whole load. Any other answer closes the popup.
        if (bConfirm)
        {
            this.Initialise();
        }
        else
        {
            this.Close();
        }
    }

    void UpdatePopup()
    {
        foreach (NewsItem news in newsItems)
        {
            if (newsList.Contains(news.id))
            {
                continue;
            }
            newsList.Add(news.id);
            // Rows are created directly under newsContent with local layout kept, in the order the
            // news list gives.
            NewsEntryHandler entry = Instantiate(newsEntryPrefab, newsContent, false);
            entry.Initialise(news);
        }

        // The channel button always needs to be on top.
        if (typicalGamerButton != null)
        {
            typicalGamerButton.SetSiblingIndex(0);
        }
    }

    /// <summary>
    /// Turning the layout group off and on makes it lay out the mail rows again.
    /// </summary>
    void refresh()
    {
        mailContent.GetComponent<VerticalLayoutGroup>().enabled = false;
        mailContent.GetComponent<VerticalLayoutGroup>().enabled = true;
    }

    public void OpenTypicalGamerChannel()
    {
        Application.OpenURL(typicalGamerURL);
    }

    /// <summary>
    /// Index 0 shows mail and index 1 shows news. The active tab's button is made non-interactable,
    /// and any other index only logs a warning.
    /// </summary>
    public void OnButtonPress(int index)
    {
        switch (index)
        {
            case 0:
                mailView.SetActive(true);
                newsView.SetActive(false);
                mailContent.SetAsFirstSibling();
                mailButton.interactable = false;
                newsButton.interactable = true;
                break;
            case 1:
                mailView.SetActive(false);
                newsView.SetActive(true);
                newsContent.SetAsFirstSibling();
                mailButton.interactable = true;
                newsButton.interactable = false;
                break;
            default:
                Debug.LogWarning("Unhandled button index :" + index);
                break;
        }
    }

    public void Close()
    {
        // Only deactivates the object. The built rows and ID lists stay for the next Initialise.
        gameObject.SetActive(false);
    }
}
