using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class OptionsMenuHandler : MonoBehaviour {

	[SerializeField]
	private Text soundTF;
	[SerializeField]
	private Text rangeVisTF;

	[SerializeField]
	private GameObject googleConnectUI;
	[SerializeField]
	private Text googlePlayTF;
	[SerializeField]
	private Button googlePlayButton;

	[SerializeField]
	private GameObject gameCenterConnectUI;
	[SerializeField]
	private Text gameCenterTF;
	[SerializeField]
	private Button gameCenterButton;

	[SerializeField]
	private Text facebookTF;
	[SerializeField]
	private Button facebookButton;

	[SerializeField]
	private Text showTF;
	[SerializeField]
	private Text openTF;
	[SerializeField]
	private Text contactTF;

	[SerializeField]
	private GameObject creditsPopup;

	[SerializeField]
	private Dropdown languageSelection;

	[SerializeField]
	private GameObject facebookInteractions;
	[SerializeField]
	private GameObject facebookConnect;

	[SerializeField]
	private GameObject facebookFullScreen;

	[SerializeField]
	private Text facebookFullScreenBtnTF;

	public GameObject ReplayKitGroup;
	public Text ReplayKitRecordTime;

	// Low-Graphics option
	const string lowGraphicsPrefKey = "UseReducedGraphics";

	[SerializeField]
	private Text lowGraphicButtonTF;

	public List<Button> ReplayKitButtons;
	public List<TurnElement> ReplayKitRecordSpinners;
	public GameObject BtnReplayKitStop;
	public GameObject ReplayKitGroupBlocker;
	private bool bLowGraphicsActive;

	private bool soundOn;

	const string termsOfServiceURL = "http://www.game-studio.example/terms-of-service/";
	const string discordURL = "https://discord.gg/example";

	List<LanguageCode> languages;
	Dictionary<string, string> languageNames;

	int ReplayKitRecordType = 0;

	bool ReplayKitRunning { get { return false; } }

	private void Awake()
	{
		facebookButton.interactable = false;
		InitFacebook ();

		InitializeLanguageSelection();
	}

	private void Update()
	{

	}

	void OnEnable()
	{
        refresh();
    }

    private void refresh()
    {
        showTF.text = StringUtility.GetLocalizedString ("options_show");
        openTF.text = StringUtility.GetLocalizedString ("options_open");
        contactTF.text = StringUtility.GetLocalizedString ("options_contact");

		Debug.LogFormat("[SSLog] soundOn:{0}", soundOn);
		soundOn = PlayerPrefs.GetInt ("MuteSound") == 0 ? true : false;

      	soundTF.text = soundOn ? StringUtility.GetLocalizedString("options_turnOn") : StringUtility.GetLocalizedString("options_turnOff");

		facebookTF.text = AlmeliaFacebookManager.IsConnected () ? StringUtility.GetLocalizedString ("options_disconnect") : StringUtility.GetLocalizedString ("options_connect");

		rangeVisTF.text = PlayerPrefs.GetInt("ShowRangeVis") == 1 ? StringUtility.GetLocalizedString("options_turnOn") : StringUtility.GetLocalizedString("options_turnOff");

		#if !UNITY_IOS || UNITY_EDITOR
		ReplayKitGroup.SetActive(false);
		#else
		ReplayKitGroup.SetActive(true);
		#endif

		googleConnectUI.SetActive (true);

		googlePlayTF.text = GoogleLoginManager.IsConnected() ? StringUtility.GetLocalizedString ("options_show_socialavm") : StringUtility.GetLocalizedString ("options_connect");

		bLowGraphicsActive = false;
		if (PlayerPrefs.HasKey(lowGraphicsPrefKey))
			bLowGraphicsActive = PlayerPrefs.GetInt(lowGraphicsPrefKey) == 1;
		lowGraphicButtonTF.text = bLowGraphicsActive ? StringUtility.GetLocalizedString("options_turnOn") : StringUtility.GetLocalizedString("options_turnOff");

		if (ReplayKitRunning)
		{
			ReplayKitGroupBlocker.SetActive(true);
			BtnReplayKitStop.SetActive(true);
		}
    }

	void SetReplayKitButtonActivation(bool newState)
	{
		ReplayKitButtons.ForEach(x =>
		{
			x.interactable = newState;
		});
	}

	private void InitFacebook() {
		if (facebookButton) {
			facebookFullScreen.SetActive(false);

			facebookButton.interactable = false;
			AlmeliaFacebookManager.Init(
				(bool isInitialized) => {
					if (isInitialized) {
						if (AlmeliaFacebookManager.IsConnected()) {
							AlmeliaFacebookManager.FBLogin(true, (bool loginSuccess) => {
								facebookButton.interactable = true;
								facebookInteractions.SetActive(AlmeliaFacebookManager.IsConnected());
							});
						} else {
							facebookButton.interactable = true;
							facebookInteractions.SetActive(AlmeliaFacebookManager.IsConnected());
						}
					} else {						 

					}
				}
			);
		}
	}

	public void OnButtonPressed(string cmd) {

		bool doNotRefresh = false;
		ProfileData profile = GlobalAppData.instance.playerProfile;

		switch(cmd) {
			case "sound": {
				soundOn = !soundOn;

				int soundValue = soundOn ? 0 : 1;
				PlayerPrefs.SetInt ("MuteSound", soundValue);
				AudioListener.pause = !soundOn;
			}
			break;

			case "googlePlay": {
				googlePlayButton.interactable = false;
				doNotRefresh = true;

				// Android-Specific - Google Login
				if (GoogleLoginManager.IsConnected())
				{
					ShowSocialAchievement();
					googlePlayButton.interactable = true;
				}
				else
				{
					bool bForce = true;
					bool bExecuteCbOnWorkQueue = false;		//for native login, no need to execute callback on workqueue
					GoogleLoginManager.GoogleLogin(bForce, bExecuteCbOnWorkQueue, (Stratosphere.LoginResult result) =>  {
						if ((result != null) && result.success)
						{
							profile.isSocialAccount = true;
						}

						if ((result != null) && (result.errorType == Stratosphere.LoginErrorType.E_SwitchAccount))
						{
							PopupData popupMsg = new PopupData();
							popupMsg.headerText = StringUtility.GetLocalizedString("Error");
							popupMsg.bodyText = StringUtility.GetLocalizedString("Popup_SwitchingAccount");
							popupMsg.callback = new System.Action<bool>(ok => {
								BackendManager.CurrentLoginMethod = LoginMethodType.Social;
								AlmeliaUtility.RestartApp();	//just quit will do
							});
							if (GlobalAppData.instance != null)
							{
								GlobalAppData.instance.ShowPopup(popupMsg);
							}
						}
						else
						{
							HandleSocialInteraction(SocialServiceType.GooglePlay, ((result != null) && result.success));
						}
					});
				}
			}
			break;

			case "gameCenter": {
				gameCenterButton.interactable = false;
				doNotRefresh = true;

				// iOS-Specific - GameCenter login
				if (AlmeliaGameCenterLoginManager.IsConnected())
				{
					ShowSocialAchievement();
					gameCenterButton.interactable = true;
				}
				else
				{
					bool bForce = true;
					bool bExecuteCbOnWorkQueue = false;		//we need to execute callback on main thread for the cb would create game objects
					AlmeliaGameCenterLoginManager.Login(bForce, bExecuteCbOnWorkQueue, (Stratosphere.LoginResult result) =>  {
						if ((result != null) && (result.errorType == Stratosphere.LoginErrorType.E_NONE))
						{
							profile.isSocialAccount = true;
						}

						if ((result != null) && (result.errorType == Stratosphere.LoginErrorType.E_SwitchAccount))
						{
							PopupData popupMsg = new PopupData();
							popupMsg.headerText = StringUtility.GetLocalizedString("Error");
							popupMsg.bodyText = StringUtility.GetLocalizedString("Popup_SwitchingAccount");
							popupMsg.callback = new System.Action<bool>(ok => {
								BackendManager.CurrentLoginMethod = LoginMethodType.Social;
								AlmeliaUtility.RestartApp();	//just quit will do
							});
							if (GlobalAppData.instance != null)
							{
								GlobalAppData.instance.ShowPopup(popupMsg);
							}
						}
						else
						{
							HandleSocialInteraction(SocialServiceType.GameCenter, ((result != null) && result.success));
						}
					});
				}
			}
			break;

			case "facebook": {
				facebookButton.interactable = false;
				doNotRefresh = true;

				if (AlmeliaFacebookManager.IsConnected()) {
					AlmeliaFacebookManager.FBLogout((bool success) => {
						if (success) {
							profile.isFacebookConnected = false;
							refresh();
						}

						HandleSocialInteraction(SocialServiceType.Facebook, success);
					});
				} else {
					// Perform Login with or without account creation
					AlmeliaFacebookManager.FBLogin(true, (bool success) => {
						if (success) {
							profile.isFacebookConnected = true;
							HandleFBAchievementProgress(1);
							refresh();
						}

						HandleSocialInteraction(SocialServiceType.Facebook, success);
					});
				}				
			}
			break;

			case "fbLike": {
				fbLikeFunc();
			}
			break;

			case "fbInvite": {
				fbInviteFunc();
			}
			break;

			case "credits": {
				creditsPopup.SetActive(true);
			}
			break;

			case "terms": {
				Application.OpenURL(termsOfServiceURL);
			}
			break;

			case "discord": {
				Application.OpenURL(discordURL);
			}
			break;

			case "help": {
				string playerID = GlobalAppData.instance.playerProfile.shortID.ToString();
				string mailURL = "mailto:support@game-studio.example?subject=support&body=" + playerID;

				Application.OpenURL(mailURL);
			}
			break;

			case "rangeVis": {
				int opt = PlayerPrefs.GetInt("ShowRangeVis");
				PlayerPrefs.SetInt("ShowRangeVis", 1 - opt);
			}
			break;

			case "lowGraphics": {
				PlayerPrefs.SetInt(lowGraphicsPrefKey, (bLowGraphicsActive ? 0 : 1));
				ShowRestartNecessaryPopup();
			}
			break;

			case "share": {
				string shareURL = GlobalAppData.instance.globalVariableDictionary.GetCastedElement<string>("shareLinkURL");
				if (!string.IsNullOrEmpty(shareURL))
				{
					string subject = shareURL;
					string body = shareURL;
					NativeShare.Share(subject, null, body, string.Empty, "text/plain", true, "Select sharing app");
				}
				else
				{
					Debug.LogError("[SSLog] shareURL is empty.");
				}
			}
			break;

			case "fullScreen": {
				Screen.fullScreen = !Screen.fullScreen;
				bool bFullScreenOn = Screen.fullScreen;
				facebookFullScreenBtnTF.text = (!bFullScreenOn ? StringUtility.GetLocalizedString("options_turnOn") : StringUtility.GetLocalizedString("options_turnOff"));
			}
			break;
			
			default:
				break;


		}

		if (!doNotRefresh)
		{
			refresh();
		}
	}

	private void HandleFBAchievementProgress(int state) {
		AchievementDataCollectorHandler.Instance.SetToHighestValue("FacebookLogin", state); 

		InitFacebook();
	}

	private void HandleSocialInteraction(SocialServiceType serviceType, bool success) {
		
		switch(serviceType) {
			case SocialServiceType.GooglePlay: {
				googlePlayButton.interactable = true;
				if (success) {
					BackendManager.CurrentLoginMethod = LoginMethodType.Social;
				}
			}
			break;
			case SocialServiceType.GameCenter: {
				gameCenterButton.interactable = true;
				if (success) {
					BackendManager.CurrentLoginMethod = LoginMethodType.Social;
				}
			}
			break;
			case SocialServiceType.Facebook: {
				facebookButton.interactable = true;
			}
			break;
		}

		refresh();
	}

	public void ShowSocialAchievement()
	{
		Social.ShowAchievementsUI();
	}

	public void HandleReplayKitAction(int type)
	{
		Debug.LogError("ReplayKit is not available on this Device!");
	}

	public void SelectReplayKitRecordType(int type)
	{
		ReplayKitRecordType = type;
	}

	static Dictionary<string, int> FB_ACTION_LOG = new Dictionary<string, int>() {
		{ "share", 2 },
		{ "invite", 3 }
	};

    private void fbLikeFunc() {
        AlmeliaFacebookManager.FBLikeFunction ();
		HandleFBAchievementProgress(2);
    }

    private void fbInviteFunc() {
        AlmeliaFacebookManager.FBInviteFriends ((bool success) => {
			if (success) {
				Debug.LogWarning("FB INVITE SUCCESS");
				HandleFBAchievementProgress(3);
			} else {
				Debug.LogWarning("FB INVITE FAILED");
			}
		});
    }

	// The new localisation system adds all language names to global var list
	// However, we only need to add selectable languages from the LanguageCode enum
	public void OnLanguageChanged() {

		LanguageCode newLanguage = languages[languageSelection.value];

		if (newLanguage != GlobalAppData.instance.LocalisationID) {
			GlobalAppData.instance.LocalisationID = newLanguage;
			PlayerPrefs.SetInt("LocalisationID", (int) newLanguage);
			PlayerPrefs.Save();

			BackendManager.Instance.PartialUpdateUserConfig(
				"langID",
				newLanguage.ToString(),
				(bool success) => {
					if (success) {}

					AlmeliaUtility.ReloadCurrentScene();
				}
			);
		}
	}

	private void InitializeLanguageSelection()
	{
		if (languageSelection) {

			languages = new List<LanguageCode>();
			languageNames = new Dictionary<string, string>();

			foreach (string lc in Enum.GetNames(typeof(LanguageCode))) {
				var globalLanguages = GlobalAppData.instance.globalVariableDictionary.getLanguages();
				var globalLanguageNames = GlobalAppData.instance.globalVariableDictionary.getLanguageNames();
				
				if (globalLanguages.Contains(lc)) {
					languages.Add(Warzone.Helper.EnumHelper.ParseValue<LanguageCode>(lc));
					languageNames.Add(lc, globalLanguageNames[globalLanguages.IndexOf(lc)]);
				}
			}

			List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
			int i = 0;

			for(int j=0; j<languages.Count; j++) {
				Dropdown.OptionData option = new Dropdown.OptionData();
				option.text = languageNames[languages[j].ToString()];
				options.Add(option);
				if (GlobalAppData.instance.LocalisationID == languages[j]) {
					i = j;
				}
			}
			
			languageSelection.AddOptions(options);
			languageSelection.value = i;
		}
	}

    private void ShowRestartNecessaryPopup()
    {
        // We are in menu and want to show RestartNecessary Popup
        GlobalAppData.instance.popupManagerInstance.AddPopup(new PopupData()
        {
            headerText = StringUtility.GetLocalizedString("ui_RestartNeededTitle"),
            bodyText = StringUtility.GetLocalizedString("ui_RestartNeededBody")
        });
    }
}
