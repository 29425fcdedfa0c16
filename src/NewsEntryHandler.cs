/*
 * Fills one news or mail row from an ITitledMessage: title, body, time and an optional image
 * loaded by URL. Initialise is virtual and returns whether the row should be kept. This base
 * version always returns true, and callers may discard the row when it returns false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NewsEntryHandler : MonoBehaviour
{
    [SerializeField]
    protected Text headerTF;
    [SerializeField]
    protected Text bodyTF;
    [SerializeField]
    protected Text timeTF;
    [SerializeField]
    Image newsImage;

	protected ITitledMessage TitledMessage;

	public virtual bool Initialise(ITitledMessage news)
	{
		Setup(news.GetTitle(), news.GetMessageContent(), news.GetTime());
		TitledMessage = news;
		// Runs after TitledMessage is assigned, because the image lookup reads it.
		checkAndSetupImageAndLink();
		return true;
	}

    /// <summary>
    /// Each text field is optional and skipped when unassigned.
    /// </summary>
    void Setup(string title, string msg,string time)
    {
        if (headerTF != null)
        {
            headerTF.text = title;
        }

        if (bodyTF != null)
        {
            bodyTF.text = msg;
        }


        if (timeTF != null)
        {
            timeTF.text = time;
        }

    }

    void checkAndSetupImageAndLink()
    {
        if (newsImage != null)
        {
            string sURL = TitledMessage.GetImageURL();
            // The image is loaded only when the row has an Image and the message supplies a
            // non-empty URL.
            if (!string.IsNullOrEmpty(sURL))
            {
				UIManager.instance.LoadSpriteFromServerOrCache(newsImage, sURL);
            }
            else
            {
            }

        }
    }


}
