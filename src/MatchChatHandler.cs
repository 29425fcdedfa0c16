/*
 * Drives the in-match quick chat. The local player picks one of six localized preset messages,
 * which is sent through the local input handler. Incoming messages from the level are shown in one
 * of two text boxes with an animation trigger. Message ids travel one-based and are turned back
 * into zero-based indexes into the same tag list on receipt. SetShowState switches the toggle
 * button and the panel animator between match phases.
 */
using I2.Loc;
using TrueSync;

using System;
using System.Collections.Generic;
using UnityEngine;
using Warzone;
using UnityEngine.UI;

public class MatchChatHandler : MonoBehaviour
{
    public GameObject MessagesGroup;
    public List<Text> TxtMsgButtons;
    public List<TextBoxUIElements> TextBoxElementsPerPlayer;
    public Animator ShowAnimator;
    public Button BtnMessageBoxToggle;

    /// <summary>
    /// List order is the message index: button i shows tag i, so TxtMsgButtons may hold at most six
    /// entries.
    /// </summary>
    readonly List<string> MSG_CONTENTS_LOCA_TAGS = new List<string>() { "ui_match_msg_1", "ui_match_msg_2", "ui_match_msg_3", "ui_match_msg_4", "ui_match_msg_5", "ui_match_msg_6" };

    void Start()
    {
        Level.Instance.OnPlayerMessage += HandlePlayerMessage;

        TxtMsgButtons.For((x, index) =>
        {
            x.text = StringUtility.GetLocalizedString(MSG_CONTENTS_LOCA_TAGS[index]);
        });
    }

    void Update()
    {

    }

    public void SendPlayerMessage(int msgId)
    {
        Debug.Log("Sending message");
        ToggleMsgButtonGroup();
        // Adds one before syncing and HandlePlayerMessage subtracts it again, so button 0 arrives
        // as id 1 and shows tag ui_match_msg_1.
        Level.Instance.LocalPlayerInputHandler.SyncMessage(msgId + 1);
    }

    public void ToggleMsgButtonGroup()
    {
        MessagesGroup.SetActive(!MessagesGroup.activeSelf);
    }

    private void HandlePlayerMessage(PlayerSlot slot, int id)
    {
        Debug.Log("Message received: " + slot + " " + (id - 1));

        // The local player's own messages go to the Player1 box and anyone else's go to the
        // Player2 box, whatever the sender's real slot is.
        PlayerSlot slotOfPlayerWhoseMsgIsShown = PlayerSlot.Player1;

        if (slot != GameManager.Instance.LocalPlayerFaction)
        {
            slotOfPlayerWhoseMsgIsShown = PlayerSlot.Player2;
        }

        ShowPlayerMessage(slotOfPlayerWhoseMsgIsShown, id - 1);
    }

    public void ShowPlayerMessage(PlayerSlot slot, int id)
    {
        TextBoxUIElements textBoxForPlayer = TextBoxElementsPerPlayer.Find(x => x.PlayerSlot == slot);

        if (textBoxForPlayer == null)
        {
            Debug.LogError("Missing player chat message ui element config for slot: " + slot);

            return;
        }

        string locaTag = MSG_CONTENTS_LOCA_TAGS[id];

        string actualMsgContents = StringUtility.GetLocalizedString(locaTag);

        textBoxForPlayer.TxtTextBoxContent.text = actualMsgContents;

        textBoxForPlayer.TextBoxAnimator.SetTrigger("on");
    }

    public void SetShowState(ShowState newStatae)
    {
        switch (newStatae)
        {
            // Hidden only disables the toggle button and leaves the animator in its current state.
            case ShowState.Hidden:
                BtnMessageBoxToggle.interactable = false;
                break;

            case ShowState.InMatch:
                BtnMessageBoxToggle.interactable = true;
                ShowAnimator.SetBool("on", true);
                break;


            case ShowState.AfteraMatch:
                BtnMessageBoxToggle.interactable = true;
                ShowAnimator.SetBool("on", false);
                break;
        }
    }

    [Serializable]
    public class TextBoxUIElements
    {
        public PlayerSlot PlayerSlot;
        public Text TxtTextBoxContent;

        public Animator TextBoxAnimator;
    }

    public enum ShowState
    {
        Hidden,
        InMatch,
        AfteraMatch,
    }
}
