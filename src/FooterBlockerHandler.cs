/*
 * Blocks the footer UI with an overlay and a message text, with WaitForPlayer as the only
 * non-empty block type. Activate and Deactivate both go through SetInteractabilityState, which
 * shows or hides the overlay and text together. Blocking with WaitForPlayer shows the maximum
 * friendly battle time and subscribes to MessengerHub updates that rewrite the countdown.
 * Unblocking with WaitForPlayer, or destroying the object, unsubscribes. Awake starts the footer
 * unblocked.
 */
using Warzone.Systems;
using System;
using UnityEngine;

public class FooterBlockerHandler : MonoBehaviour
{
    private const string WAIT_FOR_PLAYER_LOCA_TAG = "ingame_waitingForPlayer";

    public UnityEngine.UI.Text TxtMessage;

    public UnityEngine.UI.Image BlockingOverlay;

    public enum BlockType { None, WaitForPlayer }
    BlockType CurrentBlockType;

    void Awake()
    {
        Deactivate();
    }

    public void Activate(BlockType type)
    {
        SetInteractabilityState(type, false);
    }

    public void Deactivate()
    {
        SetInteractabilityState(BlockType.None, true);
    }

    /// <summary>
    /// newState means interactability: true hides the overlay and text, and false shows them.
    /// </summary>
    public void SetInteractabilityState(BlockType type, bool newState)
    {
        CurrentBlockType = type;

        BlockingOverlay.gameObject.SetActive(!newState);
        TxtMessage.gameObject.SetActive(!newState);

        if(!newState)
        {
            switch (type)
            {
                case BlockType.WaitForPlayer:
                    float maxWaitTime = GlobalAppData.instance.globalVariableDictionary.GetMaxFriendlyBattleTime();
                    // The maximum wait time is truncated to whole seconds, so 45.9 becomes 45.
                    SetPlayerWaitTimeMsg(new System.TimeSpan(0, 0, (int)maxWaitTime));
                    MessengerHub.Instance.RegisterReceiver(this, MessageType.WaitForFriendlyBattleUpdate, UpdateWaitForPlayer);
                    break;
                case BlockType.None:
                default:
                    SetText(string.Empty);
                    break;
            }
        }
        else
        {
            // Deactivate passes None and takes the None branch. Only a call with WaitForPlayer and
            // true unsubscribes here; otherwise OnDestroy does.
            switch (type)
            {
                case BlockType.WaitForPlayer:
                    SetText(string.Empty);
                    MessengerHub.Instance.Unregister(this, MessageType.WaitForFriendlyBattleUpdate, UpdateWaitForPlayer);
                    break;
                case BlockType.None:
                default:
                    SetText(string.Empty);
                    break;
            }
        }
    }

    void UpdateWaitForPlayer(object[] obj)
    {
        // The first message argument must be a boxed int; any other type throws
        // InvalidCastException on the unboxing cast.
        int timeLeftInSeconds = (int)obj[0];
        SetPlayerWaitTimeMsg(new System.TimeSpan(0, 0, timeLeftInSeconds));

    }

    void SetPlayerWaitTimeMsg(System.TimeSpan waitTimeLeft)
    {
        string localizedString = StringUtility.GetLocalizedString(WAIT_FOR_PLAYER_LOCA_TAG);
        // TimeSpan.Seconds is the 0 to 59 seconds component, padded to two digits: 9 seconds shows
        // "09", and 75 seconds shows "15".
        localizedString += " - " + waitTimeLeft.Seconds.ToString("00");
        SetText(localizedString);
    }

    void SetText(string msg)
    {
        TxtMessage.text = msg;
    }

    private void OnDestroy() 
    {
        // Unregistering on destroy keeps MessengerHub from calling back into a destroyed
        // component.
        MessengerHub.Instance.Unregister(this, MessageType.WaitForFriendlyBattleUpdate, UpdateWaitForPlayer);
    }
}
