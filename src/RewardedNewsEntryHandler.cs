/*
 * Inbox mail entry that carries a reward. It shows the reward's icon and amount, claims it through
 * the backend, and then plays a presentation that depends on the reward type. Afterwards it marks
 * the mail claimed and re-runs Initialise to refresh its buttons. UI input is switched off when a
 * claim starts and, on most paths, switched back on by the failure callback or at the end of the
 * reward presentation. Several paths reload the player profile before refreshing the header or the
 * deck screen. Delete is only enabled once the mail is claimed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardedNewsEntryHandler : NewsEntryHandler {
	/// <summary>
	/// Cached cast of the base TitledMessage. It is reset at every Initialise so that
	/// MailEntityData picks up a new message.
	/// </summary>
	MailEntity _dataInternal;

	/// <summary>
	/// Reward definition copy with its arena level resolved; its amount is used for display and by
	/// HandleGivenReward.
	/// </summary>
	rewardData reward;

	[SerializeField]
	Image rewardIcon;

	[SerializeField]
	Text rewardAmountTF;

	[SerializeField]
	Button claimButton;

	[SerializeField]
	GameObject claimedDisplay;

	[SerializeField]
	GameObject waitDisplay;

	[SerializeField]
	Button deleteButton;

	public override bool Initialise( ITitledMessage news ) {
		_dataInternal = null;
		base.Initialise( news );

		string title = string.Empty;

		reward = getRewardBox( MailEntityData.rewardID );

		// Delete stays disabled until the mail is claimed.
		deleteButton.interactable = MailEntityData.claimed;

		// Returns false when the reward id is not in rewardDictionary, leaving the widgets as they
		// were; otherwise returns true.
		if( reward != null ) {
			rewardAmountTF.text = reward.amount.ToString();
			RewardUIConfig UIConfig = GlobalAppData.instance.getIconAndNameForReward( reward );
			rewardIcon.sprite = UIConfig.icon;
			claimedDisplay.SetActive( MailEntityData.claimed );
			claimButton.gameObject.SetActive( !MailEntityData.claimed );
			waitDisplay.SetActive( false );
			return true;
		} else {
			Debug.LogWarning( "COULD NOT FIND REWARD: " + MailEntityData.rewardID );
			return false;
		}
	}

	/// <summary>
	/// Hides the claim button and blocks UI input while the claim is pending. The lambda passed
	/// after HandleGivenReward restores input and the claim button.
	/// </summary>
	public void HandleButtonClicked() {
		waitDisplay.SetActive( true );
		claimButton.gameObject.SetActive( false );
		UIManager.instance.SetUIInteractionState( false );
		BackendManager.Instance.ClaimInboxItem( MailEntityData, HandleGivenReward, () => {
			UIManager.instance.SetUIInteractionState( true );
			waitDisplay.SetActive( false );
			claimButton.gameObject.SetActive( true );
		} );
	}

	/// <summary>
	/// itemId is only used by the two loot box paths, which open the box with that id.
	/// </summary>
	void HandleGivenReward( RewardType rewardType, string itemId ) {
		switch( rewardType ) {
			case RewardType.SoftCurrency:
				// Soft currency marks the mail claimed at once, before the coin box finishes
				// showing.
				CollectCoinBox( reward.amount );
				MailEntityData.claimed = true;
				Initialise( MailEntityData );
				break;
			case RewardType.PredefinedLootBox:
				CollectLootBoxWithId( itemId, true );
				break;
			case RewardType.LootBox:
				CollectLootBoxWithId( itemId, false );
				break;
			case RewardType.HardCurrency:
				// Hard currency turns the camera off when the box shows. When the box ends it runs
				// both the card-box finish and the profile reload.
				LuckyBoxProvider.Instance.ShowHardCurrencyBoxAsync( reward.amount, () => UIManager.instance.SetCameraActivationState( false ), () => {
					boxWithCardsShowen();
					coinBoxShowen();
				} );
				break;
			case RewardType.Card:
				updateProfileAndOpenBoxWithCards();
				break;
			case RewardType.Skin:
				// Skins have no box: the profile is reloaded, and the entry is marked claimed
				// whether or not the reload succeeded.
				GlobalAppData.instance.GetBackendManager().GetUserData( ( success, profile ) => {
					if( success ) {
						GlobalAppData.instance.playerProfile = profile;
					}
					UIManager.instance.SetCameraActivationState( true );
					UIManager.instance.SetUIInteractionState( true );
					waitDisplay.SetActive( false );
					claimedDisplay.SetActive( true );
					MailEntityData.claimed = true;
					Initialise( MailEntityData );
				} );
				break;
			default:
				Debug.LogError( "RewardNewsEntryHandler: Unhandled reward type when claiming inbox reward: " + rewardType.ToString() );
				break;
		}
	}

	/// <summary>
	/// Marks the mail deleted locally, asks the backend to delete it and destroys the entry at
	/// once, so no code on this object should run after this call.
	/// </summary>
	public void DeleteButtonPressed() {
		MailEntityData.deleted = true;
		BackendManager.Instance.DeleteInboxItem( MailEntityData.GetID() );
		DestroyImmediate( gameObject );
	}

	private void CollectCoinBox( int scAmount ) {
		luckyBoxInfo rewardContent = LuckyBoxProvider.GetCoinBoxWithAmount( scAmount );

		// The delegates are set on the shared LuckyBoxProvider instance and replace any earlier
		// ones. Hide turns the camera off; show turns the camera and input back on.
		LuckyBoxProvider.Instance.HideUIDelegate = () => {
			UIManager.instance.SetCameraActivationState( false );
		};

		LuckyBoxProvider.Instance.ShowUIDelegate = () => {
			UIManager.instance.SetCameraActivationState( true );
			UIManager.instance.SetUIInteractionState( true );
		};

		LuckyBoxProvider.Instance.ShowLuckyBoxAsync( rewardContent, coinBoxShowen );
	}

	private void CollectLootBoxWithId( string rewardId, bool isPredefinedBox ) {
		LuckyBox.SlotType slotType = LuckyBox.SlotType.Common;

		var rewardInfo = GlobalAppData.instance.rewardDictionary.GetValueOrNull( rewardId );
		if( isPredefinedBox ) {
			slotType = LuckyBox.SlotType.Predefined;
		}

		// A null box info means opening failed: only input is restored, and the mail stays
		// unclaimed.
		LuckyBoxProvider.Instance.OpenLuckyBox( BackendManager.Instance, slotType, rewardId, 0, 0, (boxInfo) => {
			if( boxInfo == null ) {
				UIManager.instance.SetUIInteractionState( true );
				return;
			}

			LuckyBoxProvider.Instance.HideUIDelegate = () => {
				UIManager.instance.SetCameraActivationState( false );
			};

			LuckyBoxProvider.Instance.ShowUIDelegate = () => {
				UIManager.instance.SetCameraActivationState( true );
				UIManager.instance.SetUIInteractionState( true );
			};

			LuckyBoxProvider.Instance.ShowLuckyBoxAsync( boxInfo, () => {
				MailEntityData.claimed = true;
				Initialise( MailEntityData );
				Debug.Log( "RewardNewsEntryHandler: Finished showing rewarded loot of opened box." );
				UIManager.instance.RefreshHeader();
				UIManager.instance.ReInitialiseDeckScreen();

				// A box that grants a new commander clears the profile's NewCommanderId value and
				// shows the new-commander popup with a no-op callback.
				if( !string.IsNullOrEmpty( boxInfo.newCommander ) ) {
					// Give new commander reward on dismissal
					BackendManager.Instance.SetPlayerProfileValue( "NewCommanderId", string.Empty );
					CommanderData commanderData = GlobalAppData.instance.commanderDataDictionary[boxInfo.newCommander];
					UIManager.instance.NewCommanderPopup.Initialise( commanderData, ( ignoredCommanderId ) => { }, true );
					UIManager.instance.NewCommanderPopup.gameObject.SetActive( true );
				}
			} );
		} );
	}

	private void updateProfileAndOpenBoxWithCards() {
		GlobalAppData.instance.GetBackendManager().GetUserData( ( success, profile ) => {
			// On failure nothing is shown; the entry is marked claimed and input is re-enabled.
			if( success ) {
				GlobalAppData.instance.playerProfile = profile;
				LuckyBoxProvider.Instance.ShowBoxWithCards( reward, boxWithCardsShowen );
			} else {
				MailEntityData.claimed = true;
				Initialise( MailEntityData );
				UIManager.instance.SetUIInteractionState( true );
			}
		} );
	}

	/// <summary>
	/// Shared finish for card and hard-currency boxes: marks the mail claimed, refreshes the entry
	/// and restores the camera and input.
	/// </summary>
	private void boxWithCardsShowen() {
		MailEntityData.claimed = true;
		Initialise( MailEntityData );
		UIManager.instance.SetCameraActivationState( true );
		UIManager.instance.SetUIInteractionState( true );
		UIManager.instance.ReInitialiseDeckScreen();
	}

	/// <summary>
	/// Yields null when the message is not a MailEntity, and in that case the cast is retried on
	/// every access.
	/// </summary>
	MailEntity MailEntityData {
		get {
			if( _dataInternal == null ) {
				_dataInternal = TitledMessage as MailEntity;
			}
			return _dataInternal;
		}
	}

	private rewardData getRewardBox( string ID ) {
		rewardData rewardCopy = null;
		var data = GlobalAppData.instance.rewardDictionary.GetValueOrNull( MailEntityData.rewardID );

		if( data != null ) {
			// GENERATE COPY
			rewardCopy = data.GenerateCopy();

			if( rewardCopy != null ) {
				// For arena-scaled rewards the mail's arena level is appended to itemID, with "1"
				// used when the mail has no level; e.g. itemID "chest" with arenaLevel "3" becomes
				// "chest3". useArenaLevel is then cleared on the copy.
				if( rewardCopy.useArenaLevel ) {
					if( string.IsNullOrEmpty( MailEntityData.arenaLevel ) ) {
						rewardCopy.useArenaLevel = false;
						rewardCopy.itemID += "1";
					} else {
						rewardCopy.useArenaLevel = false;
						rewardCopy.itemID += MailEntityData.arenaLevel;
					}
				}
			}
		}
		return rewardCopy;
	}

	/// <summary>
	/// Reloads the profile after a coin box so the header shows the new balance; a failed load
	/// leaves the header as it was.
	/// </summary>
	private void coinBoxShowen() {
		GlobalAppData.instance.GetBackendManager().GetUserData( ( success, profile ) => {
			if( success ) {
				GlobalAppData.instance.playerProfile = profile;
				UIManager.instance.RefreshHeader();
			}
		} );
	}
}
