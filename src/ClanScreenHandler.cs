/*
 * Drives the clan screen, choosing whether to show a locked notice, the join/create panel or the
 * player's clan, based on player level and clan data. Buttons and popups send their actions
 * through GlobalAppData, and each success callback calls Initialise again to rebuild the screen.
 * Failures show an error popup instead. While a friendly battle config is set, a Stopwatch counts
 * down the wait for a guest. Update broadcasts the seconds left each frame, and the header, footer
 * and some buttons stay blocked until the config clears or time runs out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Warzone.Systems;

public class ClanScreenHandler : ScreenHandlerBase
{

	[SerializeField] private GameObject lockedDisplay;
	[SerializeField] private GameObject joinCreateDisplay;
	[SerializeField] private GameObject clainMainScreen;

	[SerializeField] private ClanNewsDisplay clanNewsDisplay;
	[SerializeField] private ClanSelectPopup selectClan;
	[SerializeField] private ClanInfoHeader clanHeader;
	[SerializeField] private ClanCreatePopup createClanPopup;
	[SerializeField] private ClanInfoPopup clanInfoPopup;
	[SerializeField] private GameObject chatEntryDisplay;
	[SerializeField] private InputField clanMessageIF;
	[SerializeField] private ClanCardSelectForGifting giftCardSelectionPopup;
	[SerializeField] private GlobalClanLeaderboard globalClanLadderPopup;
	[SerializeField] private Button giftRequestButton;
	[SerializeField] private Text CooldownTimerTF;
	[SerializeField] private Text ClanScreenLockedTF;
	[SerializeField] private Button BtnFriendlyBattleReuqest;
	[SerializeField] private Button BtnClanInfo;

	public AudioSource JoinedClanSound;

	/// <summary>
	/// Non-null only between a non-null friendly battle config and its clearing, time-up handling
	/// or destroy, so Update's countdown runs only during that window.
	/// </summary>
	private Stopwatch WaitForFriendBattleGuestTimer;

	#region Unity Lifecycle Methods

	private void Awake ()
	{
		// Paired with the removal in OnDestroy so a destroyed screen stops receiving clan updates.
		GlobalAppData.instance.OnClanChanges += OnClanChange;
	}

	void Update ()
	{
		if (WaitForFriendBattleGuestTimer != null)
		{
			WaitForFriendBattleGuestTimer.UpdateTime ();
			// Rechecked after UpdateTime so the reads below don't run if the field has been
			// cleared meanwhile.
			if (WaitForFriendBattleGuestTimer != null)
			{
				float timeLeft = WaitForFriendBattleGuestTimer.TotalRunningTime - WaitForFriendBattleGuestTimer.TimePassedSinceStart;
				// The cast truncates toward zero, so 12.7 seconds left is broadcast as 12.
				int timeLeftInSec = (int)timeLeft;

				MessengerHub.Instance.ShoutMessage (MessageType.WaitForFriendlyBattleUpdate, timeLeftInSec);
			}
		}
	}

	void OnDestroy ()
	{
		if (WaitForFriendBattleGuestTimer != null)
		{
			WaitForFriendBattleGuestTimer.Stop ();
			WaitForFriendBattleGuestTimer = null;
		}

		if (GameManager.Instance != null)
		{
			GameManager.Instance.OnFriendlyBattleConfigChanged -= HandleFriendlyBattleConfigChanged;
		}

		if (GlobalAppData.instance)
		{
			GlobalAppData.instance.OnClanChanges -= OnClanChange;
		}


	}

	#endregion Unity Lifecycle Methods

	#region Private Methods

	public override void Initialise ()
	{
		base.Initialise ();

		// Every panel is hidden first so that only the one chosen below ends up visible, even when
		// Initialise runs again after create, join, edit, leave or gift.
		clainMainScreen.SetActive (false);
		joinCreateDisplay.SetActive (false);
			createClanPopup.gameObject.SetActive (false);
		lockedDisplay.SetActive (false);
		selectClan.gameObject.SetActive (false);
		clanInfoPopup.gameObject.SetActive (false);



		playerLevelConfig playerLevelInfo = GlobalAppData.instance.GetPlayerLevelInfo ();
		// Below the unlock level only the locked display shows, with the required level put into
		// the localized message.
		if (playerLevelInfo.playerLevel < GlobalAppData.instance.globalVariableDictionary.clanUnlockLevelRequirement ()) {
            ClanScreenLockedTF.text = string.Format (StringUtility.GetLocalizedString ("clan_LockedMessage"), GlobalAppData.instance.globalVariableDictionary.clanUnlockLevelRequirement ());
			lockedDisplay.SetActive (true);
		} else {
			// With no clan known locally, the server is asked and the result picks the panel. With
			// a cached clan, it is shown at once and the server answer is used only to fall back
			// to join/create if the player turns out to have no clan.
			if ((GlobalAppData.instance.playerProfile.clanID == null || GlobalAppData.instance.playerProfile.clanID == "" || ClanData.Current == null || string.IsNullOrEmpty(ClanData.Current.clanID))) {
				GlobalAppData.instance.RequestPlayerClanInfo ((ClanData clanData) => {
					if (clanData == null || string.IsNullOrEmpty(clanData.clanID)) {
						joinCreateDisplay.SetActive (true);
						clainMainScreen.SetActive (false);
					} else {
						InitialisePlayerClan (clanData);
						clainMainScreen.SetActive (true);
					}
				});
			} else {
				InitialisePlayerClan (ClanData.Current);
				clainMainScreen.SetActive (true);
				GlobalAppData.instance.RequestPlayerClanInfo ((ClanData clanData) => {
					if (clanData == null || string.IsNullOrEmpty(clanData.clanID)) {
						joinCreateDisplay.SetActive (true);
						clainMainScreen.SetActive (false);
					}
				});
			}
		}

		// Removing before adding keeps a single subscription, since Initialise runs many times
		// over the screen's life.
		GameManager.Instance.OnFriendlyBattleConfigChanged -= HandleFriendlyBattleConfigChanged;
		GameManager.Instance.OnFriendlyBattleConfigChanged += HandleFriendlyBattleConfigChanged;
	}

	/// <summary>
	/// Only level-up news is handled, because a new clan level can unlock gifting and change the
	/// request button.
	/// </summary>
	private void OnClanChange (ClanNewsGeneralClanUpdate clanUpdate)
	{
		if (clanUpdate is ClanNewsLevelUp)
		{
			UpdateRequestButton ();
		}
	}


	private void ConditionalTutorialInitialise()
	{
		UIManager.instance.ForceCompleteConditionalTutorial("ct_005");
		UIManager.instance.CheckForConditionalTutorial("ct_006");
	}

	private void HandleFriendlyBattleConfigChanged (FriendlyBattleConfig config)
	{
		// A null config means no battle is pending, so controls are enabled. A non-null config
		// blocks buttons, header and footer while waiting for a guest.
		bool isEnabled = (config == null);
		SetFriendlyBattleRequestInteractableState (isEnabled);
		SetClanInfoBtntInteractableState(isEnabled);
		UIManager.instance.SetFooterInteractableState (isEnabled, FooterBlockerHandler.BlockType.WaitForPlayer);
		UIManager.instance.SetHeaderInteractableState (isEnabled);

		if (config != null)
		{
			// Each non-null config starts a fresh countdown of the maximum friendly battle time,
			// and Update reads it every frame.
			WaitForFriendBattleGuestTimer = new Stopwatch ();
			float time = GlobalAppData.instance.globalVariableDictionary.GetMaxFriendlyBattleTime ();
			WaitForFriendBattleGuestTimer.Start (time);
			WaitForFriendBattleGuestTimer.OnTimeIsUp += HandleWaitForFBGuestTimeUp;
		}
		else if (WaitForFriendBattleGuestTimer != null)
		{
			WaitForFriendBattleGuestTimer.Stop ();
			WaitForFriendBattleGuestTimer = null;
		}


	}

	private void HandleWaitForFBGuestTimeUp ()
	{
		if (GameManager.Instance.CurrentMatchConfig != null && GameManager.Instance.CurrentMatchConfig.IsFriendlyBattle)
		{
			// The battle id is read before LeaveMatch and AfterMatchCleanup run, and that saved id
			// is what the cancel request sends.
			string battleId = GameManager.Instance.CurrentFriendlyBattleConfig.BattleId;
			GameManager.Instance.LeaveMatch ();
			GameManager.Instance.CurrentFriendlyBattleConfig.Cancelled = true;
			GameManager.Instance.AfterMatchCleanup ();
			BackendManager.Instance.ClanCancelFriendlyBattleRquest (battleId, (bool wasSuccess) =>
			{
			}, () =>
				{
				});
		}
		else
		{
			Debug.LogError ("Cannot cancel friendly battle request. Either no match config was defined, or defined match config was not setup as friendly battle.");
            // With no friendly battle match to cancel, the only way out offered is an error popup
            // that restarts the app when dismissed.
            GlobalAppData.instance.popupManagerInstance.AddPopup(new PopupData()
                {
                    headerText = StringUtility.GetLocalizedString("errorHeader"),
                    bodyText = StringUtility.GetLocalizedString("undefined_error_body"),
					callback = (bState) => AlmeliaUtility.RestartApp()
				});
		}
	}

	/// <summary>
	/// Without the gifting ability, the button is disabled and the text shows the clan level of the
	/// first level config whose unlocks is "Gifting". Otherwise the cooldown decides, unless
	/// forceToDisable is set right after a successful request. The clan highlight is only turned on
	/// here, never off.
	/// </summary>
	private void UpdateRequestButton (bool forceToDisable = false)
	{
		if (giftRequestButton)
		{
			if (!ClanData.Current.HasAbility (ClanAbilityType.Gifting))
			{
				giftRequestButton.interactable = false;
                CooldownTimerTF.text = string.Format (StringUtility.GetLocalizedString ("lockedByClanLevel"), GlobalAppData.instance.clanLevelConfigData.Find((clanLevelConfig x) => x.unlocks == "Gifting").clanLevel);
			}
			else
			{
				giftRequestButton.interactable = (forceToDisable) ? false : IsRequestable ();
			}

			if(giftRequestButton.interactable)
				UIManager.instance.setClanHighlight(true);
		}
	}

	private void InitialisePlayerClan (ClanData data)
	{

		// Returns early when the main screen reference is missing, leaving header, news and button
		// untouched.
		if(clainMainScreen == null)
		{
			Debug.LogWarning("Couldnt not InitialisePlayerClan");
			return;
		}

		// EditClanCallback is handed to the header so a clan edit can rebuild the screen or report
		// failure.
		clanHeader.Initialise (data, EditClanCallback);
		clanNewsDisplay.Initialise ();
		UpdateRequestButton ();
	}
	#endregion Private Methods

	#region Interface Methods
	public override void OnScreenActivate ()
	{
		// The clan city takes priority, and the screen is only initialised when the city is not
		// shown.
		if (ShouldShowCity ())
		{
			ShowClanCity ();
		}
		else
		{
			Initialise ();

			// The clan tutorial is offered only to players with no clan id who meet the unlock
			// level.
			if (string.IsNullOrEmpty(GlobalAppData.instance.playerProfile.clanID) && GlobalAppData.instance.GetPlayerLevelInfo().playerLevel >= GlobalAppData.instance.globalVariableDictionary.clanUnlockLevelRequirement ())
			{
				ConditionalTutorialInitialise();
			}
		}
	}

	/// <summary>
	/// Returns true when the player has a clan and either the clan level-up flag is set or one of
	/// farm indexes 0 to 2 is full. A full farm has a type other than None or 0, is not upgrading,
	/// and has its current amount equal to its total (for example 50 of 50). Missing farms are
	/// skipped.
	/// </summary>
	private bool ShouldShowCity()
	{
		if (ClanData.Current == null || string.IsNullOrEmpty(ClanData.Current.clanID))
		{
			return false;
		}

		if (GlobalAppData.instance.clanLevelUp)
		{
			return true;
		}

		bool show = false;
		for (int i = 0; i < 3; i++)
		{
			ClanFarmData farm = ClanData.Current.GetFarmDataByIndex (i);
			if (farm != null)
			{
				if (farm.farmType == ClanFarmType.None || (int)farm.farmType == 0)
				{
					continue;
				}

				if (farm.IsUpgrading ())
				{
					continue;
				}

				if (farm.GetCurrentAmount () == farm.GetTotalAmount ())
				{
					show = true;
					break;
				}
			}
		}

		return show;
	}

	public void OnButtonPress (string cmd)
	{
		// Commands come as strings from the UI, and any string not listed does nothing.
		switch (cmd)
		{
			case "create": CreateClan (); break;
			case "join": GlobalAppData.instance.RequestClansToJoin (DisplayValidClans); break;
			case "requestGift": RequestGift (); break;
			case "ladder": ShowGlobalLadder (); break;
			case "city": ShowClanCity (); break;
		}
	}

	private void ShowClanCity()
	{
		UIManager.instance.HideUI (true, true);
		// Loaded additively so this scene stays loaded underneath, with the UI hidden first.
		SceneManager.LoadScene ("ClanCityScene", LoadSceneMode.Additive);
	}
	private void CreateClan ()
	{
		createClanPopup.gameObject.SetActive (true);
		createClanPopup.Initialise (CreateClanCallback);
	}

	private void CreateClanCallback (bool bSuccess)
	{
		if (bSuccess)
		{
			Initialise ();
			// After a successful create, 1 is stored under this PlayerPrefs key.
			PlayerPrefs.SetInt("clanLevelUpPopupShowenAtLevel",1);
		}
		else
		{
			createClanPopup.gameObject.SetActive (false);
			var popData = new PopupData ()
            {
                bCancel = false,
                headerText = StringUtility.GetLocalizedString("Err_header"),
                bodyText = StringUtility.GetLocalizedString("unableToCreateClan"),
				callback = null
			};
			if (GlobalAppData.instance != null)
            {
				GlobalAppData.instance.ShowPopup (popData);
            }
		}
	}

	private void DisplayValidClans (System.Collections.Generic.List<ClanData> validClans)
	{
		// The conditional tutorial is completed once the joinable clans arrive, and JoinClan is
		// passed as the selection callback.
		UIManager.instance.CompleteConditionalTutorial();
		selectClan.gameObject.SetActive (true);
		selectClan.Initialise (validClans, clanInfoPopup, JoinClan);
	}

	private void JoinClan (string id)
	{
		GlobalAppData.instance.JoinClan (id, JoinClanCallback);
	}

	private void JoinClanCallback (BackendErrorCode errorCode)
	{
		// Only S_OK counts as success, and any other code closes the selection popup and reports
		// an error.
		if (errorCode == BackendErrorCode.S_OK)
		{
			Initialise ();
			PlayJoinClanSound ();
		}
		else
		{
			selectClan.gameObject.SetActive (false);
			var popData = new PopupData ()
			{
				bCancel = false,
                headerText = StringUtility.GetLocalizedString("Err_header"),
                bodyText = StringUtility.GetLocalizedString("unableToJoinClan"),
				callback = null
			};
			if (GlobalAppData.instance != null)
				GlobalAppData.instance.ShowPopup (popData);
		}
	}

	private void PlayJoinClanSound()
	{
		JoinedClanSound.Play();
	}

	private void EditClanCallback (bool bSuccess)
	{
		if (bSuccess)
		{
			Initialise ();
		}
		else
		{
			var popData = new PopupData ()
			{
				bCancel = false,
				headerText = StringUtility.GetLocalizedString ("Err_header"),
                bodyText = StringUtility.GetLocalizedString("unableToEditClan"),
				callback = null
			};
			if (GlobalAppData.instance != null)
				GlobalAppData.instance.ShowPopup (popData);
		}
	}

	public void LeaveClan ()
	{
		// bCancel lets the player decline, and only a confirming answer in
		// leaveClanConfirmationCallback sends the leave request.
		var popData = new PopupData ()
		{
			bCancel = true,
			headerText = StringUtility.GetLocalizedString ("confirm"),
            bodyText = StringUtility.GetLocalizedString("leaveClan"),
			callback = leaveClanConfirmationCallback
		};

		if (GlobalAppData.instance != null)
			GlobalAppData.instance.ShowPopup (popData);
	}

	private void leaveClanConfirmationCallback (bool bConfirm)
	{
		if (bConfirm)
		{
			GlobalAppData.instance.LeaveClan (LeaveClanCallback);
			// The info popup is closed as soon as the request is sent, without waiting for
			// LeaveClanCallback.
			clanInfoPopup.gameObject.SetActive (false);
		}
	}

	private void LeaveClanCallback (bool bSuccess)
	{
		if (bSuccess)
		{
			Initialise ();
			// News is cleared after Initialise, so no old clan messages stay on the rebuilt
			// screen.
			clanNewsDisplay.DeleteAllMessages();
		}
		else
		{
			var popData = new PopupData ()
			{
				bCancel = false,
                headerText = StringUtility.GetLocalizedString("Err_header"),
                bodyText = StringUtility.GetLocalizedString("unableToLeaveClan"),
				callback = null
			};
			if (GlobalAppData.instance != null)
				GlobalAppData.instance.ShowPopup (popData);
		}
	}


	public void ShowChat ()
	{
		chatEntryDisplay.gameObject.SetActive (true);
		// Focus moves to the input field so the player can type without tapping it.
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject (clanMessageIF.gameObject);
	}

	public void PostMessage ()
	{
		string messageToSend = clanMessageIF.text;

		// Accepts 1 to 256 characters inclusive. The text is not trimmed, so spaces count toward
		// both limits.
		if (messageToSend.Length < 1 || messageToSend.Length > 256)
		{
			var popData = new PopupData ()
			{
				bCancel = false,
                headerText = StringUtility.GetLocalizedString("Err_header"),
                bodyText = StringUtility.GetLocalizedString("unableToPostMessage"),
				callback = null
			};
			if (GlobalAppData.instance != null)
				GlobalAppData.instance.ShowPopup (popData);
		}
		else
		{
			GlobalAppData.instance.PostMessageToclan (messageToSend, MessagePostcallback);
		}
	}

	public void MessagePostcallback (bool bSuccess)
	{
		if (bSuccess)
		{
			// The field is cleared only on success, so after a failure the text stays for a retry.
			clanMessageIF.text = string.Empty;
		}
		else
		{
			var popData = new PopupData ()
			{
				bCancel = false,
                headerText = StringUtility.GetLocalizedString("Err_header"),
                bodyText = StringUtility.GetLocalizedString("unableToPostClanMessage"),
				callback = null
			};
			if (GlobalAppData.instance != null)
				GlobalAppData.instance.ShowPopup (popData);
		}
	}

	private void RequestGift ()
	{
		giftCardSelectionPopup.gameObject.SetActive (true);
		giftCardSelectionPopup.Initialise (SendGiftRequest);
	}

	public void SendGiftRequest (string itemID)
	{
		GlobalAppData.instance.SendGiftRequest (itemID, GiftRequestCallback);
	}

	private void GiftRequestCallback (bool bSuccess)
	{
		if (bSuccess)
		{
			// The button is disabled at once, then the profile reload and Initialise recompute it
			// from the new last request time.
			UpdateRequestButton (true);
			AlmeliaUtility.ReloadProfile (() =>{
				Initialise ();
			});
		}
		else
		{
			var popData = new PopupData ()
			{
				bCancel = false,
                headerText = StringUtility.GetLocalizedString("Err_header"),
                bodyText = StringUtility.GetLocalizedString("unableToRequestClanCards"),
				callback = null
			};
			if (GlobalAppData.instance != null)
				GlobalAppData.instance.ShowPopup (popData);

		}
	}

	private void ShowGlobalLadder ()
	{
		globalClanLadderPopup.gameObject.SetActive (true);
		globalClanLadderPopup.Initialise ();
	}
	#endregion Interface Methods

	#region Utilities
	/// <summary>
	/// Returns whether the gift cooldown has passed, and sets the countdown text as a side effect.
	/// The cooldown value is in minutes. For example, with 480 minutes and 5.5 hours elapsed, the
	/// threshold is 8 hours, hoursLeft is (int)(8 - 5.5) = 2, and minsLeft is (480 - 330) % 60 =
	/// 30, giving "2h 30m".
	/// </summary>
	private bool IsRequestable ()
	{

		System.DateTime lastRequestTime = GlobalAppData.MyProfile.GetLastClanGiftRequestDateTime ();
		System.DateTime currentTime = GlobalAppData.instance.GetCorrectedLocalTime ();
		System.TimeSpan elapsedTime = currentTime.Subtract (lastRequestTime);
		int CardRequestCooldown = GlobalAppData.instance.globalVariableDictionary.cardRequestCooldown ();


		// CardRequestCooldown/60 is integer division, so the hour threshold drops any remainder
		// minutes.
		if (elapsedTime.TotalHours > CardRequestCooldown/60)
		{
			CooldownTimerTF.text = string.Empty;
			return true;
		}
		else
		{
			int hoursLeft = (int)(CardRequestCooldown/60 - elapsedTime.TotalHours);
			int minsLeft = (int)((CardRequestCooldown - elapsedTime.TotalHours * 60) % 60);
            CooldownTimerTF.text = StringUtility.GetLocalizedString("clan_cardsRequestCooldown") + " " + hoursLeft.ToString () + "h " + minsLeft.ToString () + "m";
		}

		return false;
	}

	private void SetFriendlyBattleRequestInteractableState (bool newState)
	{
		SetButtonInteractableState (BtnFriendlyBattleReuqest, newState);
	}

	private void SetClanInfoBtntInteractableState (bool newState)
	{
		SetButtonInteractableState (BtnClanInfo, newState);
	}

	/// <summary>
	/// The shared setter behind both button helpers above, called with the friendly battle and clan
	/// info buttons when the battle config changes.
	/// </summary>
	private void SetButtonInteractableState (Button btn, bool newState)
	{
		btn.interactable = newState;
	}
	#endregion Utilities
}
