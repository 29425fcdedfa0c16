using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// This class is in charge of the Clan City UI layers
/// </summary>
public class ClanCityUIHandler : MonoBehaviour {
	/// <summary>
	/// Set by the first Start that finds it empty and cleared in OnDestroy, so only one live
	/// handler is reachable at a time.
	/// </summary>
	public static ClanCityUIHandler instance;

	#region level up anims related elements
	/// <summary>
	/// Fires true when the clan level-up animators start and false 6.75 seconds later; the empty
	/// default delegate lets Invoke run with no subscribers.
	/// </summary>
	public event Action<bool> OnClanLevelUpAnimationStateChanged = delegate(bool newState) { };
	/// <summary>
	/// PlayerPrefs key holding 1 once the clan city has been opened; absent on a first visit.
	/// </summary>
	private const string clanVisitFlagID = "bSeenClanCity";
	#endregion

	//reference to the Header Handler element in this scene that will show the player related currencies (SC, GC, XP etc...)
	[SerializeField]  private HeaderHandler header;
	
	[SerializeField] private GameObject ClanCityRoot;
	[SerializeField] private Transform clanBuildingUILayer;
	[SerializeField] private Camera CityCamera;
	[SerializeField] private ClanCityHandler cityHandler;
	[SerializeField] private ClanCityInfoDisplayHandler cityInfoHandler;
	[SerializeField] private ClanCurrencyDonationHandler currencyDonationPopup;
	[SerializeField] private PlayerLevelUpPopupHandler playerLevelUpPopupHandler;
	[SerializeField] private GameObject overlay;
	[SerializeField] private GameObject clanInfoPopup;
	[SerializeField] private PopupManager popupManager;
	[SerializeField] private ClanStoreHandler clanShopPopup;

	[SerializeField] private BuildingPlotUIButtonHandler[] buildingPlotButtons = new BuildingPlotUIButtonHandler[3];

	[SerializeField] private Button clanBarracksButton;
	[SerializeField] private ClanBarracksHandler clanBarracksPopup;

	[SerializeField] private GameObject clanWarsButtonPanel;

	[SerializeField] private BuildTurretElement turretInfoPopupHandler;
	[SerializeField] private BuildingPlotSelectionHandler turretSelectPopupHandler;

	// Use this for initialization
	void Start () {
		// A second handler keeps the first as instance, so static callers keep talking to the
		// older one.
		if (instance == null) {
			instance = this;
		}

		//just a sanity check
		if (ClanData.Current == null){
			UnityEngine.Debug.LogWarning("CURRENT CLAN NOT SET");
			ReturnToMainUI();
			return;
		}

		// Made the active scene so objects created from here land in the clan city scene rather
		// than the intro scene.
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("ClanCityScene"));
		UpdateHeader();
		UpdateClanInfo();
		UpdateFarms();

		// Runs after UpdateClanInfo, which can also start the level-up animations, so it starts
		// them only when UpdateClanInfo did not.
		NewClanLevelCheck();

		//subscribe to clan changes
		UIManager.instance.SetCameraActivationState(false);
		// Both subscriptions are removed in OnDestroy; keeping them paired stops callbacks
		// reaching a destroyed handler.
		GlobalAppData.instance.OnClanChanges += OnClanChanges;
		BackendManager.Instance.RegisterGeneralScriptMessageListener(OnScriptMessages);
	}

	// Update is called once per frame
	void Update () {
		// Escape key pressed
		if (Input.GetKeyDown(KeyCode.Escape)) {
			ReturnToMainUI();
		}
	}

	/// <summary>
	/// A pending clan level-up takes priority over the first-visit info popup and leaves the visit
	/// flag unwritten.
	/// </summary>
	void NewClanLevelCheck() {
		if (GlobalAppData.instance.clanLevelUp) {
			if (PlayerPrefs.GetInt("clanLevelUpPopupShowenAtLevel") >= ClanData.Current.clanLevel) {
				ShowClanLevelUpAnims();
			}
		} else {
			bool bHasVisitedClanCity = false;
			if (PlayerPrefs.HasKey(clanVisitFlagID)) {
				bHasVisitedClanCity = PlayerPrefs.GetInt(clanVisitFlagID) == 1;
			}

			if (!bHasVisitedClanCity) {
				ShowClanInfoPopup();
			}
			
			// Written on every visit without a level-up, so the info popup shows only on the first
			// one.
			PlayerPrefs.SetInt(clanVisitFlagID, 1);
		}
	}

	/// <summary>
	/// The popup timer and the end-of-animation coroutine both wait 6.75 seconds; change both if
	/// the animation length changes.
	/// </summary>
	void ShowClanLevelUpAnims() {
		Debug.Log("ShowClanLevelUpAnims");
		ClanCityHandler.instance.triggerClanLevelUpAnimators();
		OnClanLevelUpAnimationStateChanged.Invoke(true);
		//show ClanCityLevelUpPopupHandler after 6.75 seconds
		Invoke("showClanLevelUpPopup", 6.75f);

		//call even 6.75 seconds later to signal end of animation
		StartCoroutine(Co_WaitBeforeSignalingEndOfAnimation());
	}

	IEnumerator Co_WaitBeforeSignalingEndOfAnimation() {
		yield return new WaitForSeconds(6.75f);
		OnClanLevelUpAnimationStateChanged.Invoke(false);
	}

	/// <summary>
	/// Shows the clan info popup.
	/// </summary>
	public void ShowClanInfoPopup() {
		clanInfoPopup.SetActive(true); 
	}

	/// <summary>
	/// GlobalAppData and BackendManager may already be destroyed when the scene unloads, hence the
	/// null checks.
	/// </summary>
	void OnDestroy() {
		if (GlobalAppData.instance != null) {
			GlobalAppData.instance.OnClanChanges -= OnClanChanges;
		}

		if (BackendManager.Instance != null) {
			BackendManager.Instance.UnRegisterGeneralScriptMessageListener(OnScriptMessages);
		}

		BuildingPlotUIHelper.ClearRegisteredElements();
		instance = null;
	}

    /// <summary>
    /// Updates the header with current user currencies (SC, GC, XP).
    /// </summary>
    public void UpdateHeader(bool showFloatyElements = false) {
        header.Initialise();
    }

	/// <summary>
	/// startingPos is not used yet; the header is simply rebuilt.
	/// </summary>
	public void UpdateHeaderWithFloatyElements(Vector2 startingPos) {
		header.Initialise();
	}

	/// <summary>
	/// Recieve the message from GlobalAppData that clan data has changed from the backend
	/// </summary>
	void OnClanChanges (ClanNewsGeneralClanUpdate clanUpdate) {
		// A farm-only change is drawn by the farms themselves; with any other key present the
		// whole clan display is refreshed too.
		if (clanUpdate.jsClanData != null && clanUpdate.jsClanData.ContainsKey("buildingPlots")) {
			UpdateFarms();
			if(clanUpdate.jsClanData.Count == 1){
				//if this is the only thing changed, then just return, no need to update the display -
				//as the farms has updated their own display
				return;
			}
		}

		UpdateClanInfo();
	}

	/// <summary>
	/// Replays the animations while the stored popup level is below the clan level; a missing key
	/// reads as 0, so any level above 0 triggers it.
	/// </summary>
	void CheckForClanLevelUp() {
			int clanLevelUpPopupShownAtLevel = PlayerPrefs.GetInt("clanLevelUpPopupShowenAtLevel");
			if (clanLevelUpPopupShownAtLevel < ClanData.Current.clanLevel) {
				ShowClanLevelUpAnims();
			}
	}

	/// <summary>
	/// Recieve the message from Global AppData that a script message has arrived
	/// </summary>
	void OnScriptMessages (GeneralScriptMessage msg) {
		if (msg is ProfileUpdatedMessage) {
			ProfileUpdatedMessage prof = msg as ProfileUpdatedMessage;
			if (prof.jsProfileData.ContainsKey("softCurrency") || prof.jsProfileData.ContainsKey("xp")) {
				UpdateHeader();
			}
		} else if (msg is MyFarmUpdatedMessage) {
			//this is for my personal farm updated message, this has to be handled by its own farmID
			MyFarmUpdatedMessage farmMessage = msg as MyFarmUpdatedMessage;
			
			// Only the farm named by farmID is refreshed; a message without that key or for an
			// unknown farm is ignored.
			object farmIDObj;
			if (farmMessage.jsFarmData.TryGetValue("farmID", out farmIDObj)) {
				string farmID = (string)farmIDObj;
				ClanFarmData farmData = ClanData.Current.GetFarmDataByFarmID(farmID);
				if (farmData != null) {
					// The timer is set before the dictionary copy, so a timer value in jsFarmData
					// would win.
					farmData.myHarvestTimer = farmMessage.harvestTimer;
					GameDataLoader.CopyDictionaryToObject<ClanFarmData>(farmData, farmMessage.jsFarmData);
					UpdateFarm(farmData.farmID);
				}
			}
		}
	}

	/// <summary>
	/// Only XP and gold farms move the header; other farm types add nothing here.
	/// </summary>
	public void HandleResourceIncrease(ClanFarmType farmType, int valAmount, Vector2 sourcePos){
		switch (farmType) {
			case ClanFarmType.XPFarm:
				header.AddXP(valAmount, sourcePos);
				break;

			case ClanFarmType.GoldFarm:
				header.AddSC(valAmount, sourcePos);
				break;

		}
	}

	/// <summary>
	/// Updates the clan City display and check for any levelUps afterward
	/// </summary>
	public void UpdateClanInfo() {
		// Passes BuildingClickFunction so building taps come back through the ID switch below.
		cityHandler.Initialise (this.BuildingClickFunction, clanBuildingUILayer, CityCamera);
		
		cityInfoHandler.Initialise();

		// The same level check as CheckForClanLevelUp, run after every full clan refresh.
		if (PlayerPrefs.GetInt("clanLevelUpPopupShowenAtLevel") < ClanData.Current.clanLevel) {
			UnityEngine.Debug.Log(PlayerPrefs.GetInt("clanLevelUpPopupShowenAtLevel") + " < " + ClanData.Current.clanLevel);
			ShowClanLevelUpAnims();
		}
	}

	/// <summary>
	/// Updates the farm elements.
	/// </summary>
	public void UpdateFarms(){
		if(buildingPlotButtons != null){
			foreach(BuildingPlotUIButtonHandler e in buildingPlotButtons){
				if(e != null){
					e.Initialise();
				}
			}
		}
	}

	/// <summary>
	/// Updates the specific farm from this farmID
	/// </summary>
	/// <param name="farmID">Farm I.</param>
	public void UpdateFarm(string farmID){
		// Every button showing this farm ID is refreshed, not only the first match.
		foreach (BuildingPlotUIButtonHandler e in buildingPlotButtons) {
			if(e != null && e.GetFarmID() == farmID){
				e.Initialise();
			}
		}
	}

	public void UpdateClanWars() {
		clanWarsButtonPanel.SetActive(ClanData.Current.HasAbility(ClanAbilityType.ClanWar));
	}

	/// <summary>
	/// triggers a response to the UI button elements in game
	/// </summary>
	/// <param name="ID">I.</param>
	private void BuildingClickFunction(string  ID) {
		// Unknown IDs are only logged, so a new building needs its own case here.
		switch (ID) {
			case "test":
				UnityEngine.Debug.LogWarning("TEST BUILDING CLICKED");
				break;
			case "clanShop":
				ShowClanStorePopup();
				break;
			default:
				UnityEngine.Debug.LogWarning("Building ID not recognised : " + ID);
				break;
		}
	}

	private void ShowClanStorePopup(){
		if(clanShopPopup != null){
			clanShopPopup.Initialise();
		}
	}

	/// <summary>
	/// triggered from the 3Dbuildings, be sure this is set as a Unity event listener from NGUI
	/// </summary>
	public void OnPress() {
		//here I use the mouse screen position to convert the touch to ray
		RaycastHit hit;
		Ray camRay = CityCamera.ScreenPointToRay(Input.mousePosition);
	    
	    // Only a collider that carries ClanBuilding reacts; hits on other objects are ignored.
	    if(Physics.Raycast(camRay, out hit)) {
			Transform objectTouched = hit.transform;
			ClanBuilding building = objectTouched.gameObject.GetComponent<ClanBuilding>();
			if (building != null) {
				building.BuildingClick();
			}
		}
	}

	/// <summary>
	/// Opens the clan barracks which contains any unlockable turrets.
	/// </summary>
	private void OpenClanBarracks() {
		//always update the clan Barracks just to be up to date
		BackendManager.Instance.GetClanBarracks(ClanData.Current.clanID, delegate(bool success, ClanBarracks clanInventory) {
			// The clan may have been cleared while the request was in flight; the popup opens even
			// if the request failed.
			if (ClanData.Current != null) {
				ClanData.Current.Barracks = clanInventory;
			}

			clanBarracksPopup.Initialise();
		});
	}

	/// <summary>
	/// Raises the button press event
	/// </summary>
	/// <param name="cmd">Cmd.</param>
	public void OnButtonPress(string cmd) {
		switch (cmd) {
			case "back":
				ReturnToMainUI();
				break;
			case "barracks":
				//load the clan barracks here
				OpenClanBarracks();
				break;
			case "donateSC":
				ShowDonateCurrencyPopup();
				break;
			case "turret1":
				HandleTurretClicked(0);
				break;
			case "turret2":
				HandleTurretClicked(1);
				break;

			default:
				UnityEngine.Debug.LogWarning("UNHANDLED BUTTON COMMAND : " + cmd);
				break;

		}
	}

	/// <summary>
	/// Passes DonateCurrency as the action the popup runs once a donation is confirmed.
	/// </summary>
	public void ShowDonateCurrencyPopup() {
		if (currencyDonationPopup != null) {
			currencyDonationPopup.Initialise (DonateCurrency);
		} else {
			UnityEngine.Debug.LogWarning("CURRENCY DONATION POPUP IS NULL");
		}
	}

	/// <summary>
	/// Shows the player level up popup.
	/// </summary>
	public void showPlayerLevelUpPopup() {
		playerLevelUpPopupHandler.gameObject.SetActive (true); 
	}

	/// <summary>
	/// button behaviour for donating clan currency
	/// </summary>
	/// <param name="ID">I.</param>
	public void DonateCurrency(string ID) {
		// The overlay blocks input until the backend answers and is cleared before any result
		// handling.
		overlay.SetActive (true);
		BackendManager.Instance.DonateClanCurrency(ID, delegate (BackendErrorCode errorCode, luckyBoxInfo lbData) {
			overlay.SetActive(false);

			if(currencyDonationPopup != null) {
				currencyDonationPopup.Close();
			}

			// A lucky box is opened whenever one comes back, before the error code is checked.
			if(lbData != null) {
				OpenLuckyBox(lbData);
			}

			instance.UpdateHeader();

			switch (errorCode) {
				case BackendErrorCode.NotEnoughCurrency:
					ShowErrorMessage(StringUtility.GetLocalizedString("errorHeader"), StringUtility.GetLocalizedString("notEnoughCurrency"));
					break;
				case BackendErrorCode.WrongParameters:
					UnityEngine.Debug.LogWarning("WRONG PARAMETERS INTO DONATION FUNC");
					break;
				case BackendErrorCode.InvalidClan:
					UnityEngine.Debug.LogWarning("INVALID CLAN FOR DONATIONS");
					break;
			}
		});
	}

	/// <summary>
	/// Returns to main MainScene UI after deactivating the Clan City UI
	/// </summary>
	void ReturnToMainUI() {
		// Without a UIManager the clan scene stays loaded and active.
		if (UIManager.instance != null) {
            UIManager.instance.EnableUI();
            UIManager.instance.SetCameraActivationState(true);
            // The intro scene is made active before the clan scene is unloaded, so the active
            // scene is never the one being removed.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("IntroScene"));
            SceneManager.UnloadSceneAsync("ClanCityScene");
        }
	}

	/// <summary>
	/// Shows an error message to the player in a popup
	/// </summary>
	/// <param name="header">Header.</param>
	/// <param name="body">Body.</param>
	public void ShowErrorMessage(string header, string body) {
		PopupData errorcloneTooMuch = new PopupData ();
        errorcloneTooMuch.bCancel = false;
        errorcloneTooMuch.headerText = header;
        errorcloneTooMuch.bodyText = body;
        errorcloneTooMuch.callback = null;
        popupManager.AddPopup (errorcloneTooMuch);
	}

	/// <summary>
    /// This is the root transform of the city UI, if we need to add additional UI over the static ones
    /// </summary>
    /// <returns></returns>
	public Transform GetFloatingUIRoot() {
		return clanBuildingUILayer;
	}

	/// <summary>
	/// Gets the 3D camera.
	/// </summary>
	/// <returns>The 3D camera.</returns>
	public Camera Get3DCamera() {
		return CityCamera;
	}

    /// <summary>
    /// shows or hides the clan city UI based on the bool param passed in
    /// </summary>
    /// <param name="bShow"></param>
    public void Show(bool bShow) {
        this.gameObject.SetActive(bShow);
		if (cityHandler) {
			cityHandler.gameObject.SetActive(bShow);
		}
    }

	private void showClanLevelUpPopup() {
		popupManager.showClanCityLevelUpPopup ();
	}

	/// <summary>
	/// opens a lucky box UI
	/// </summary>
	/// <param name="lb">Lb.</param>
	public void OpenLuckyBox(luckyBoxInfo lb) {
		// The city is hidden and the intro scene activated while the lucky box plays; both are
		// restored in the completion callback.
		this.Show (false);
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("IntroScene"));

		GlobalAppData.instance.GetBackendManager().GetUserData(delegate (bool success, ProfileData profile) {
			// If the profile fetch fails the stored profile is kept and the lucky box still plays.
			if(success) {
	            GlobalAppData.instance.playerProfile = profile;
			} else {
				UnityEngine.Debug.LogWarning("PROFILE FETCH FAILED BEFORE LUCKY BOX");
			}
					
				LuckyBoxProvider.Instance.ShowLuckyBoxAsync(lb, delegate() {
					//set clanCity Scene as active again
					SceneManager.SetActiveScene(SceneManager.GetSceneByName("ClanCityScene"));

					this.Show (true);

					CheckForClanLevelUp();

					if (UIManager.instance) {
						UIManager.instance.ReInitialiseDeckScreen(false);
					}
				});
		});
	}

	#region TEST FUNCTIONS
	/// <summary>
	/// Fills in two level-0 turrets so the turret buttons have entries to read.
	/// </summary>
	private void TEST_AddEmptyTurrets() {
		//initialise turrets if empty
		ClanData.Current.turrets = new List<CardCollectionInfo>();

		CardCollectionInfo cardInfo = new CardCollectionInfo();
		cardInfo.level = 0;

		ClanData.Current.turrets.Add(cardInfo);

		CardCollectionInfo cardInfo2 = new CardCollectionInfo();
		cardInfo2.level = 0;
		ClanData.Current.turrets.Add(cardInfo2);
	}
	#endregion

	/// <summary>
	/// index 0 and 1 come from the "turret1" and "turret2" buttons; an index at or past the turret
	/// count logs and returns.
	/// </summary>
	public void HandleTurretClicked(int index) {
		//null check for each data needed here
		if (ClanData.Current != null && ClanData.Current.turrets == null) {
			//put some test data here
			TEST_AddEmptyTurrets();
		}

		if (ClanData.Current == null || ClanData.Current.turrets == null || ClanData.Current.turrets.Count <= index) {
			Debug.LogError("Could not handle turret, data missing");
			return;
		}


		//1. check if clan turret is built using the plot index
		if (ClanData.Current.turrets[index].level > 0) {
			// A level above 0 means built; the turret's uniqueID must be a key in unitsDictionary.
			unitData unit = GlobalAppData.instance.unitsDictionary[ClanData.Current.turrets[index].uniqueID];
			//show turret info popup
			turretInfoPopupHandler.Initialise (unit, ClanData.Current.turrets[index].level, index);
			turretInfoPopupHandler.gameObject.SetActive (true);
		} else {
			//else show build turret popup
			turretSelectPopupHandler.Initialise(index, 1);
		}
	}

	/// <summary>
	/// Toggles the overlay so UI won't allow you to touch it.
	/// </summary>
	/// <param name="bActive">If set to <c>true</c> b active.</param>
	public void ToggleOverlay(bool bActive) {
		overlay.SetActive(bActive);
	}
}
