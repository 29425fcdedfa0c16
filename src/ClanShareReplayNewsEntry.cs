/*
 * News entry for a replay shared in the clan. Initialise fills the player, enemy and message texts
 * and a localized header from the entry's ClanShareReplayEntryData. ShowReplay fetches that replay
 * by its id and starts it.
 */
using GameSparks.Core;
using System;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class ClanShareReplayNewsEntry : NewsEntryHandler
{
  public Text TxtPlayerName;
  public Text TxtEnemyName;
  public Text TxtMessageName;
  private ClanShareReplayEntryData _dataInternal;

  public ClanShareReplayEntryData SharedEntry
  {
    get
    {
      // The cast is cached on first use. It gives null when the message is of another type.
      if (this._dataInternal == null)
        this._dataInternal = this.TitledMessage as ClanShareReplayEntryData;
      return this._dataInternal;
    }
  }

  public string ReplayId
  {
    get
    {
      return this.SharedEntry.replayId;
    }
  }

  public override bool Initialise(ITitledMessage news)
  {
    base.Initialise(news);
    // The cache is cleared after base.Initialise, so SharedEntry casts the new message instead of
    // returning the previous one.
    this._dataInternal = null;
    this.TxtPlayerName.text = this.SharedEntry.playerName;
    this.TxtEnemyName.text = this.SharedEntry.enemyName;
    this.TxtMessageName.text = this.SharedEntry.message;
    this.headerTF.text = StringUtility.GetLocalizedString("ui_SharedReplayHeader");
    return true;
  }

  public void ShowReplay()
  {
    // UI interaction is switched off while the replay loads. Only the failure callback switches it
    // back on; on success the replay starts.
    UIManager.instance.SetUIInteractionState(false, true);
    BackendManager.Instance.GetReplayWithId(this.ReplayId, (Action<ReplayInfo>) (replayInfo =>
    {
      GameManager.Instance.StartReplay(replayInfo);
    }), (Action) (() =>
    {
      UIManager.instance.SetUIInteractionState(true, true);
    }));
  }
}
