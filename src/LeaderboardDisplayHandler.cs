/*
 * Fills one leaderboard row from a LadderEntry: position, name, trophies, clan or role text,
 * last-login time, level and profile picture. The row is highlighted when the entry belongs to the
 * local player. The entry and the clan flag are kept so that a click can open that player's
 * profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardDisplayHandler : MonoBehaviour
{
    /// <summary>
    /// Pairs a clan role with the icon shown for it. Entries are searched by role in Initialise.
    /// </summary>
    [Serializable]
    public struct ClanRankToIconMapping
    {
        public ClanRoleType ClanRank;
        public Image ImgIcon;
    }

    public enum ClanRankType
    {
        None = 0,
        Leader,
        Officer
    }

    bool isClanLadder;
    [SerializeField]
    Text positionTF;
    [SerializeField]
    Text usernameTF;
    [SerializeField]
    Text trophyTF;
    [SerializeField]
    Text memberRoleTF;
    [SerializeField]
    Text playerLevelTF;
    [SerializeField]
    Image playerProfilePic;

    [SerializeField]
    GameObject lastLoginDisplay;
    [SerializeField]
    Text lastLoginTF;

    [SerializeField]
    public List<ClanRankToIconMapping> ClanRankIcons;

    [SerializeField]
    Image EntryBackground;

    [SerializeField]
    Color highlightColor;

    LadderEntry HandledEntry;

    /// <summary>
    /// Optional fields (memberRoleTF, playerLevelTF, playerProfilePic, EntryBackground) are
    /// null-checked, so one prefab can leave them unassigned.
    /// </summary>
    public void Initialise(LadderEntry info, IClosablePopup popupHandler, bool _isClanLadder)
    {
        positionTF.text = info.position.ToString();
        usernameTF.text = info.username;
        trophyTF.text = info.trophies.ToString();

        if (memberRoleTF != null)
        {
            if (_isClanLadder)
            {
                memberRoleTF.text = info.getNameForRank();
                // List.Find returns a default struct when no mapping matches, which gives a null
                // ImgIcon. The check below covers that case.
                Image rankImage = ClanRankIcons.Find(x => x.ClanRank == info.memberRank).ImgIcon;
                if (rankImage != null)
                {
                    rankImage.gameObject.SetActive(true);
                }
            }
            else if (string.IsNullOrEmpty(info.clanName))
            {
                memberRoleTF.text = StringUtility.GetLocalizedString("ingame_noClan");
            }
            else
            {
                memberRoleTF.text = info.clanName;
            }
        }

        // LastLogin, has to be after memberRoleTF becuase we are turning this on/off
        lastLoginDisplay.SetActive(false);
        if (_isClanLadder)
        {
            // The last-login panel is shown only on clan ladders and only when lastSeen is
            // non-empty.
            lastLoginDisplay.SetActive(!string.IsNullOrEmpty(info.lastSeen));
            lastLoginTF.text = string.IsNullOrEmpty(info.lastSeen) ? string.Empty : TimeHelper.GetTimeAgoString(info.lastSeen);
        }

        isClanLadder = _isClanLadder;


        if (playerLevelTF != null)
        {
            playerLevelTF.text = info.GetLevel().ToString();
        }

        if (playerProfilePic != null)
        {
            playerProfilePic.sprite = info.profilePicture;
        }

        // The row is highlighted when the entry's playerId equals the signed-in profile's userID.
        if (info.playerId == GlobalAppData.instance.playerProfile.userID)
        {
            highlightEntry();
        }

        HandledEntry = info;
    }

    public void OnElementClicked()
    {
        // Uses the entry and flag saved by Initialise, so it must run after Initialise. The
        // profile request gets an empty completion callback.
        UIManager.instance.GetAndShowPlayerProfileForId(HandledEntry.playerId, isClanLadder, () => { });
    }

    private void highlightEntry()
    {
        if (EntryBackground != null)
            EntryBackground.color = highlightColor;
    }
}
