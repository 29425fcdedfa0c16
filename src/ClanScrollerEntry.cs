/*
 * Shows one clan as a row in a list. Initialise copies name, trophies, member count, emblem, rank
 * and level from a ClanData into the row's fields, and keeps the data, the info popup and the join
 * callback. OnClick later hands those kept values to the info popup, so Initialise has to run
 * before the row can be clicked.
 */
using GameSparks.Core;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanScrollerEntry : MonoBehaviour
{
  [SerializeField]
  private Text clanNameTF;
  [SerializeField]
  private Text clanTrophiesTF;
  [SerializeField]
  private Text clanMemberTF;
  [SerializeField]
  private Text clanRankTF;
  [SerializeField]
  private Image clanEmblem;
  [SerializeField]
  private Text clanHQLevel;
  private ClanData data;
  private Action<string> joinFunction;
  [SerializeField]
  private ClanInfoPopup infoPopup;
  [SerializeField]
  private Image clanHighlightBG;
  [SerializeField]
  private Color clanHighlightColor;
  private bool bCanJoin;

  public void Initialise(ClanData data, ClanInfoPopup infoPopup, Action<string> joinFunction, bool bCanJoin = true, bool bShowRank = true)
  {
    this.data = data;
    this.infoPopup = infoPopup;
    this.joinFunction = joinFunction;
    this.bCanJoin = bCanJoin;
    this.clanNameTF.text = data.clanName;
    this.clanTrophiesTF.text = data.trophies.ToString();
    this.clanMemberTF.text = data.playerCount.ToString() + " / " + data.maxPlayerCount.ToString();
    // The highlight background is optional. It is tinted only when the player's own clanID equals
    // this clan's ID.
    if ((UnityEngine.Object) this.clanHighlightBG != (UnityEngine.Object) null && GlobalAppData.instance.playerProfile.clanID == data.clanID)
      this.clanHighlightBG.color = this.clanHighlightColor;
    this.clanEmblem.gameObject.SetActive(true);
    this.clanEmblem.sprite = ClanData.GetClanEmblem(data.emblemID);
    if ((UnityEngine.Object) this.clanRankTF != (UnityEngine.Object) null)
    {
      // A rank of zero or below shows an empty field, as does a false bShowRank. For example, rank
      // 0 shows nothing and rank 7 shows "7".
      if (bShowRank && data.rank > 0)
        this.clanRankTF.text = data.rank.ToString();
      else
        this.clanRankTF.text = string.Empty;
    }
    this.clanHQLevel.text = data.clanLevel.ToString();
  }

  public void OnClick()
  {
    this.infoPopup.Initialise(this.data, this.bCanJoin, this.joinFunction);
    // On each click, the clan level is written to PlayerPrefs under this key.
    PlayerPrefs.SetInt("clanLevelUpPopupShowenAtLevel", this.data.clanLevel);
  }
}
