using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Drives the campaign map for one arena at a time: rebuilds mission targets, info elements and
/// path lines whenever the arena or difficulty changes, and tracks the selected mission index.
/// </summary>
public class CampaingMapUIHandler : MonoBehaviour {

	[Serializable]
	public struct PathLineConfig {
		public LineRenderer RendererBase;
		public GameObject PathLinesRootObject;
		public float PathLineOffsetsFromMapTargets;
		public float PathLineWidth;
		public Material MaterialForPathLines;
	}

	private const string TARGET_COLLIDER_TAG = "MapTargetsCollider";
	private const string MAP_CAMERA_COLLIDER_TAG = "CameraMoveArea";

	public GameObject MapPointer;
	public PositionLerper CameraLerper;
	public GameObject MissionTargetInfoRoot, MissionTargetElementPrefab;
	public Camera MapCamera;
	public NextMissionLineHandler NextMissionLineHandler;
	public PathLineConfig PathLineConfiguration;

    public event Action<List<LineRenderer>> OnPathLinesChanged = (List<LineRenderer> newLines) => { };

	[SerializeField] GameObject[] missionMaps;
	[SerializeField] CampaignMapTargetElement missionTargetPrefab;
	[SerializeField] Transform missionButtonParent;
	[SerializeField] MissionInfoPopupHandler missionInfoPopup;
	[SerializeField] Text campaignNameTF;
	[SerializeField] Button fightButton;
    [SerializeField] TutorialButtonHighlightHandler tutorialHighlightHandler;
	[SerializeField] GameObject MainUIElements;
	[SerializeField] Text campaignProgressTF;
	[SerializeField] Text unlockHeroTF;
	[SerializeField] Image unlockHeroIcon;
	[SerializeField] CanvasGroup MainUiGroup;
	[SerializeField] GameObject nextMapArrow;
	[SerializeField] Text nextMapBlockedTF;

	[SerializeField] private Button difficultyToggle;
	[SerializeField] private Text difficultyToggleTF;

	[SerializeField] private ColorCorrectionCurves colorCorrectionCurves;
	private Color normalDifficultyColor;
	private Color hardDifficultyColor;

	private List<CampaignMapTargetElement> MapTargets = new List<CampaignMapTargetElement>();
	/// <summary>
	/// Nullable so deselection can be represented; most callers read .Value and assume a selection
	/// exists.
	/// </summary>
	private int? SelectedMissionIndex = 0;
	private List<MissionTargetInfoElement> MissionInfoElements = new List<MissionTargetInfoElement>();
    private List<missionData> campaignMissions = new List<missionData>();
	private Vector3 CameraAngleDirection;
	[SerializeField] public float LerpSpeed = 0.2f;
	private int maxArenaLevel;
	private int currentArena;
	private int maxCampaignArenaLevel; //highest arena with at least one completed mission.
	/// <summary>
	/// Compared against SelectedMissionIndex to decide whether the fight button is interactable.
	/// </summary>
	private int missionAvailableIndex; //number of completed missions in the current campaign, i.e. index of the next available mission.
	private int campaignDifficulty = 0;  //0 = normal, 1 = hard, etc..    (for future compatibility)

	private bool bExiting;

	private List<LineRenderer> PathLineRenderers;

	public void Awake() {
		// Direction from camera to pointer, captured once; GetCollisionPos casts back along it
		// from each target to find where the camera should sit.
		CameraAngleDirection = (MapPointer.transform.position - MapCameraGO.transform.position).normalized;
		ColorUtility.TryParseHtmlString("#7BE8D1FF", out normalDifficultyColor);
		ColorUtility.TryParseHtmlString("#FF626EFF", out hardDifficultyColor);
	}
    
	// Use this for initialization
	public void Start () {
		// Must run before ChooseDifficulty, which reads currentArena and maxCampaignArenaLevel.
		GetCurrentAndMaxArena ();
		campaignDifficulty = 0;
		ChooseDifficulty();
		// True lets the map jump ahead one arena if the last mission of the current one has been
		// completed.
		GetMissionsAndPopulateMap (true);
		UpdateDifficultyUI();
    }

	// Update is called once per frame
	private void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			//Close popup if active, return to main scene otherwise.
			if (missionInfoPopup.gameObject.activeSelf) {
				missionInfoPopup.gameObject.SetActive (false);
			} else {
				SceneManager.LoadSceneAsync ("IntroScene");
			}
		}
	}

	//continues the campaign on hard mode if all missions have been completed at least once.
	public void ChooseDifficulty(){
		// Arena 0 always stays on normal; any other arena switches to hard once every normal
		// mission in it has an entry in the stats.
		if (currentArena != 0 && IsArenaCleared (currentArena)) {
			campaignDifficulty = 1;
		} else {
			campaignDifficulty = 0;
		}
	}

	private void UpdateDifficultyUI() {

		if (!difficultyToggle)
			return;
		
		if (currentArena != 0 && IsArenaCleared (currentArena)) {
			difficultyToggle.gameObject.SetActive (true);
			string toggleText = StringUtility.GetLocalizedString ("normal");
			if (campaignDifficulty != 0) {
				toggleText = StringUtility.GetLocalizedString ("hard");
			}

			var img = difficultyToggle.GetComponent<Image> ();
			if (img) {
				img.color = campaignDifficulty == 0 ? normalDifficultyColor : hardDifficultyColor;
			}
			if (difficultyToggleTF) {
				difficultyToggleTF.text = toggleText;
			}
		} else {
			difficultyToggle.gameObject.SetActive (false);
		}

		// The colour correction effect is the visual cue for hard mode, so it follows
		// campaignDifficulty even when the toggle is hidden.
		if (campaignDifficulty == 0) {
			colorCorrectionCurves.enabled = false;
		} else {
			colorCorrectionCurves.enabled = true;
		}
	}

	private bool IsArenaCleared(int arenaLevel) {
		// Any arena below the highest one with a completion counts as cleared without checking its
		// missions.
		if (arenaLevel < maxCampaignArenaLevel) {
			return true;
		}
		ProfileData profileData = GlobalAppData.instance.playerProfile;
		Dictionary<string, int> clearedMissionDictionary = profileData.campaignMissionStats;
		// Always checks the normal (difficulty 0) mission list, so hard completions never decide
		// clearance.
		List<missionData> arenaMissions = GlobalAppData.instance.RequestCampaignMission (arenaLevel, 0);
		foreach (missionData mission in arenaMissions) {
			if (!clearedMissionDictionary.ContainsKey (mission.uniqueID)) {
				return false;
			}
		}
		return true;
	}

	private void GetCurrentAndMaxArena() {
		ProfileData profileData = GlobalAppData.instance.playerProfile;
		currentArena = 0;
		if (profileData.campaignMissionStats != null) {
			foreach (KeyValuePair<string, int> kvp in profileData.campaignMissionStats) {
				// Assumes every stats key exists in missionDataDictionary; an unknown key throws
				// here.
				missionData mission = GlobalAppData.instance.missionDataDictionary[kvp.Key];
				if (mission.arena > currentArena) {
					currentArena = mission.arena;
				}
			}
			// Only set when stats exist; otherwise it keeps its previous value.
			maxCampaignArenaLevel = currentArena;
		}
		int achievementMaxArena = AchievementDataCollectorHandler.Instance.CurrentAchievementData ["HighestArena"];
		// Capped by both the number of campaigns and the achievement record, e.g. 5 campaigns and
		// HighestArena 7 give 4.
		maxArenaLevel = Mathf.Min(GlobalAppData.instance.globalVariableDictionary.campaignCount()-1, achievementMaxArena);
	}

	private void GetMissionsAndPopulateMap(bool bChangeArenaIfPossible) {
		GetCampaignMissions (bChangeArenaIfPossible);
		PrepareDataAndPopulateMap ();
		UpdateNextMapDisplay ();
	}

	private void GetCampaignMissions(bool bChangeArenaIfPossible){
		ProfileData profileData = GlobalAppData.instance.playerProfile;
        campaignMissions = GlobalAppData.instance.RequestCampaignMission(currentArena, campaignDifficulty);
		// Assumes the arena has at least one mission; an empty list throws here.
		string lastMissionId = campaignMissions[campaignMissions.Count - 1].uniqueID;
		int missionCount = campaignMissions.Count;
		int lastCampaignCheck = 0;
		if (bChangeArenaIfPossible && profileData.campaignMissionStats.ContainsKey(lastMissionId)) {
			int completionCount = profileData.campaignMissionStats [lastMissionId];
			if (completionCount > 0) {
				lastCampaignCheck++;
				// Moves at most one arena forward and never past maxArenaLevel; difficulty is
				// re-chosen for the new arena before its missions are fetched.
				currentArena = Mathf.Min (currentArena + 1, maxArenaLevel);
				ChooseDifficulty ();
				campaignMissions = GlobalAppData.instance.RequestCampaignMission (currentArena, campaignDifficulty);
			}
		}
	}

	private void UpdateCampaignProgress(){
		campaignMissions = GlobalAppData.instance.RequestCampaignMission (currentArena, campaignDifficulty);
		// Each mission can be completed up to three times, so e.g. 6 missions give a total of 18.
		int totalMissions = campaignMissions.Count * 3;
		int totalCount = 0;
		foreach (missionData mission in campaignMissions) {
			if (GlobalAppData.instance.playerProfile.campaignMissionStats.ContainsKey (mission.uniqueID)) {
				totalCount += GlobalAppData.instance.playerProfile.campaignMissionStats [mission.uniqueID];
			}
		}
		campaignProgressTF.text = totalCount.ToString () + " / " + totalMissions.ToString ();
	}

	private void PrepareDataAndPopulateMap(){

		// Arenas without their own map object fall back to the first map.
		if (currentArena >= missionMaps.Length) {
			for(int a =0; a < missionMaps.Length; a++){
				missionMaps [a].SetActive (a == 0);
			}
		} else {
			//Select proper map
			for (int a = 0; a < missionMaps.Length; a++) {
				missionMaps [a].SetActive (a == currentArena);
			}
		}

		//Update campaign name
		campaignNameTF.text = currentArena.ToString();

		//Destroy everything
		foreach (CampaignMapTargetElement target in MapTargets) {
			Destroy (target.gameObject);
		}
		MapTargets.Clear ();

		foreach (MissionTargetInfoElement target in MissionInfoElements) {
			Destroy (target.gameObject);
		}
		MissionInfoElements.Clear ();

		if (PathLineRenderers != null)
		{
			foreach (LineRenderer renderer in PathLineRenderers)
			{
				Destroy(renderer.gameObject);
			}
			PathLineRenderers.Clear();
		}
		else
		{
			PathLineRenderers = new List<LineRenderer>();
		}

		//Decide which mission will be highlighted
		bool bMissionAvailable = true;
		SelectedMissionIndex = 0;
		Dictionary<string, int> campaignMissionStats = GlobalAppData.instance.playerProfile.campaignMissionStats;
		foreach (missionData mission in campaignMissions) {
			//Check if mission stats has value
			int missionCompletions = campaignMissionStats != null && campaignMissionStats.ContainsKey (mission.uniqueID) ? campaignMissionStats [mission.uniqueID] : 0;

			//Selected mission will be the last finished mission
			if (missionCompletions > 0) {
				// Counts completed missions, so after the loop it points at the first mission not
				// yet finished, or equals the mission count when all are done.
				SelectedMissionIndex++;
			}

			//Instantiate prefab and populate it
			CampaignMapTargetElement newCampaignTarget = GameObject.Instantiate (missionTargetPrefab);
			newCampaignTarget.transform.SetParent (missionButtonParent, false);
			newCampaignTarget.transform.position = mission.GetWorldPosition ();
			newCampaignTarget.Initialise (mission);
			MapTargets.Add (newCampaignTarget);

			//Info element
			GameObject targetInfoElement = GameObject.Instantiate (MissionTargetElementPrefab);
			MissionTargetInfoElement target = targetInfoElement.GetComponent<MissionTargetInfoElement> ();
			targetInfoElement.transform.SetParent (MissionTargetInfoRoot.transform);
			targetInfoElement.transform.localScale = new Vector3 (1, 1, 1);
			target.Setup (newCampaignTarget, MapCamera, mission, missionCompletions, bMissionAvailable);
			MissionInfoElements.Add (target);

			//Save status to see if next one is blocked
			bMissionAvailable = missionCompletions > 0;
		}

		//Update icons
		for (int a = 0; a < MapTargets.Count; a++) {
			CampaignMapTargetElement.ActivationState state = CampaignMapTargetElement.ActivationState.Finished;
			missionData mission = campaignMissions [a];
			// A mission with no stats entry is the current target when it is first or its
			// predecessor has an entry, otherwise hidden.
			if (campaignMissionStats.ContainsKey (mission.uniqueID) == false) {
				//Previous item is not clear?
				if (a == 0 || campaignMissionStats.ContainsKey (campaignMissions [a - 1].uniqueID)) {
					state = CampaignMapTargetElement.ActivationState.CurrentTarget;
				} else if(campaignMissionStats.ContainsKey (campaignMissions [a - 1].uniqueID)==false) {
					state = CampaignMapTargetElement.ActivationState.Hidden;
				}
			}
			MapTargets [a].SetActivationState (state);
		}


		//Update next mission line
        if (NextMissionLineHandler != null)
        {
            NextMissionLineHandler.Reset();
			//if active and dealt with already, ignore.
			//(if selected index is less than mission count. e.g. is pointed to valid mission)
            //(if selected index is more than mission count, 
			//AND there is been a previous completed mission at (selected index - 1)
			bool lastMissionOutSideMapAndDealtWith = (SelectedMissionIndex == campaignMissions.Count && SelectedMissionIndex.HasValue);
			bool prevoiusMissionCompleted = (SelectedMissionIndex.HasValue && SelectedMissionIndex.Value > 0 && campaignMissionStats.ContainsKey (campaignMissions [SelectedMissionIndex.Value - 1].uniqueID));
            
			if (SelectedMissionIndex.HasValue && SelectedMissionIndex.Value > 0)
            {
				if (!lastMissionOutSideMapAndDealtWith || !prevoiusMissionCompleted){
					// Clamped so that with all missions done the line is drawn into the last
					// target, e.g. 5 of 5 done gives index 4, joining targets 3 and 4.
					int possibleSelectedLineIndex = Mathf.Min(SelectedMissionIndex.Value, MapTargets.Count - 1);  //could possibly be one behind in length as we've already completed all the maps and have nowhere to go.
                	Vector3 posA = MapTargets[possibleSelectedLineIndex].transform.position;
                	Vector3 posB = MapTargets[possibleSelectedLineIndex - 1].transform.position;
                	NextMissionLineHandler.Setup(posB, posA);
				}
            }
        }
        else
        {
            Debug.LogWarning("CampaingMapUIHandler: Missing NextMissionLineRenderer!");
        }

		//Setup path lines by using the next mission line as a prefab
		MapTargets.For((element, index) =>
			{
				// Only draws into targets whose predecessor is completed, i.e. from index 1 up to
				// SelectedMissionIndex - 1.
				if (index > 0 && index < SelectedMissionIndex)
				{
					// We are drawing TO this target, which means we subtract 1 from the index since we want a path from(index - 1) TO (index) hence the + 1 offset for the names
					GameObject renderer = Instantiate(PathLineConfiguration.RendererBase.gameObject);
					renderer.transform.SetParent(PathLineConfiguration.PathLinesRootObject.transform);
					renderer.name = string.Format("PathFromMission {0} to {1}", index - 1, index);
					renderer.SetActive(true);

					LineRenderer lr = renderer.GetComponent<LineRenderer>();
					lr.positionCount = 2;

					Vector3 diff = MapTargets[index].transform.position - MapTargets[index - 1].transform.position;
					Vector3 diffNormalized = diff.normalized;

					// Fraction of the segment to trim at each end, e.g. an offset of 1 on a length
					// of 10 gives 0.1, shortening both ends by 1 unit.
					float toOffset = PathLineConfiguration.PathLineOffsetsFromMapTargets / diff.magnitude;
					Vector3 offset = new Vector3(diff.x * toOffset, diff.y * toOffset, diff.z * toOffset);

					Vector3 targetA = MapTargets[index - 1].transform.position + offset;
					Vector3 targetB = MapTargets[index].transform.position - offset;

					lr.SetPosition(0, targetA);
					lr.SetPosition(1, targetB);

					lr.material = PathLineConfiguration.MaterialForPathLines;
					lr.startWidth = PathLineConfiguration.PathLineWidth;
					lr.endWidth = PathLineConfiguration.PathLineWidth;

					renderer.SetActive(true);

					PathLineRenderers.Add(lr);
				}
			}
		);

        //Inform listeners
        OnPathLinesChanged.Invoke(PathLineRenderers);

		//Update mission availibility index
		missionAvailableIndex = SelectedMissionIndex.Value;

		//Initialise deslected state
		OnReturnFromDeck ();
		UpdateCampaignProgress ();

		//Update epic heroes

		if (!string.IsNullOrEmpty (campaignMissions [campaignMissions.Count - 1].unlockHero)) {
			unlockHeroTF.gameObject.SetActive (true);
			unlockHeroIcon.gameObject.SetActive (true);
			unlockHeroTF.text = StringUtility.GetLocalizedString ("campaign_unlockHero");
			unlockHeroIcon.sprite = GlobalAppData.instance.GetUnitIcon (campaignMissions [campaignMissions.Count - 1].unlockHero, false);
		} else {
			unlockHeroTF.gameObject.SetActive (false);
			unlockHeroIcon.gameObject.SetActive (false);
		}
	}

	private void AutoSelectFirstMission(){
		// Clamped so a fully completed map selects its last mission rather than an index past the
		// end.
		SelectMission (Mathf.Min (SelectedMissionIndex.Value, campaignMissions.Count - 1));
	}

	public void OnReturnFromDeck() {
		SetSelectionStateForAllTargets (false);
		// Selection is delayed by 1.5 seconds via a string name, so renaming
		// AutoSelectFirstMission silently breaks this.
		Invoke ("AutoSelectFirstMission", 1.5f);
	}

	//Maintain rules on whether the current mission ID is too high for the last completed and possible to start.
	private void UpdateMissionButton() {
		// Missions beyond the first unfinished one cannot be started.
		fightButton.interactable = SelectedMissionIndex.Value <= missionAvailableIndex;

        //Only highlight the continue button if this is in fact the next mission available!
        if (tutorialHighlightHandler != null) {
            tutorialHighlightHandler.ToggleHighlight(SelectedMissionIndex.Value <= missionAvailableIndex);
        }
	}

	/// <summary>
	/// Shows the details of the selected mission, passing a callback which starts it.
	/// </summary>
	public void ShowMissionDetails(){
		missionData mission = campaignMissions [SelectedMissionIndex.Value];
		missionInfoPopup.gameObject.SetActive (true);
		missionInfoPopup.Initialise (mission.uniqueID, StartMission);

		SetSelectionStateForAllTargets (false);
		DisableUI ();
	}

    private void DisableUI() {
		MainUiGroup.alpha = 0;
		MainUiGroup.interactable = false;
	}

	//If id is empty, this action was cancelled
	//If not, IT'S ON!
	private void StartMission(string id){
		if (string.IsNullOrEmpty (id)) {
			// An empty id means the popup was cancelled, so the hidden UI is restored.
			MainUiGroup.alpha = 1;
			MainUiGroup.interactable = true;

			//Reselect last mission
			SelectMission(SelectedMissionIndex.Value);
		} else {
			GameManager.Instance.StartCampaignMission (id);
		}
	}
    
	public void SelectMission(int missionIndex)
	{
		var element = MapTargets[missionIndex];
		SelectMission (element);
	}
	
    //Lots of references in this function, we take the target object, and the map camera along side any missioninfo elements that may need to be activated.
    private void SelectMission(CampaignMapTargetElement targetMission)
    {
		MoveCameraToMissionPosition (targetMission);

		//Update target
		SelectedMissionIndex = MapTargets.IndexOf (targetMission);

		//Deselect previous target
		SetSelectionStateForAllTargets (false);

		//Select target
		targetMission.SetSelectionState (true);

		//Activate info
		MissionTargetInfoElement infoElement = MissionInfoElements [SelectedMissionIndex.Value];
		infoElement.SetActivation (true);

		UpdateMissionButton ();
    }

	private void MoveCameraToMissionPosition(CampaignMapTargetElement targetMission){
		Vector3 collisionPos = GetCollisionPos (targetMission);
		CameraLerper.LerpToPosition (collisionPos, LerpSpeed);
	}

	// Take the target position, and find the place where the map boundaries will be used to 
	// position the map camera.
	private Vector3 GetCollisionPos(CampaignMapTargetElement hitTarget){
		// Casts from the target back toward the camera side, with a length of 15 units, to hit the
		// camera area collider.
		RaycastHit[] hits = Physics.RaycastAll (hitTarget.transform.position, -CameraAngleDirection * 15);
		foreach (RaycastHit hit in hits) {
			// Matches by object name, not by tag, despite the constant's name.
			if (hit.collider.gameObject.name == MAP_CAMERA_COLLIDER_TAG) {
				return hit.point;
			}
		}
		Debug.LogError ("Couldn't find map camera area collider when trying to select mission target.");
		return Vector3.zero;
	}

	public void GoToNextMission()
	{
        int nextMissionIndex = 0;

        //If there is a mission selected (not null)
        if (SelectedMissionIndex != null)
		{
            //Compute next index, hopefully within our bounds
            nextMissionIndex = (SelectedMissionIndex.Value + 1) % MapTargets.Count;
        }
        
        //Select next mission
        SelectMission(nextMissionIndex);
    }
	public void GoToPreviousMission()
	{
        int nextMissionIndex = 0;
        
        //If there is a mission selected (not null)
        if (SelectedMissionIndex != null)
		{
            //Compute next index, hopefully within our bounds
            nextMissionIndex = (SelectedMissionIndex.Value + MapTargets.Count - 1) % MapTargets.Count;
        }
        
        //Select next mission
        SelectMission(nextMissionIndex);
    }

    private void DeslectMission()
	{
		SetSelectionStateForAllTargets(false);
		SelectedMissionIndex = null;
	}

	//Sets all the selection indicators, and info popups.
	private void SetSelectionStateForAllTargets(bool newState)
    {
        for (int a = 0; a < MapTargets.Count; a++)
        {
			CampaignMapTargetElement element = MapTargets [a];
			element.SetSelectionState (newState);
			MissionTargetInfoElement info = MissionInfoElements [a];
			info.SetActivation (newState);
		}
	}

	public void GoBack()
	{

		// Guards against loading the intro scene twice on repeated presses.
		if (bExiting) {
			return;
		}
		bExiting = true;

        SceneManager.LoadScene("IntroScene");
    }
    
    public void PreviousCampaign()
    {
        

        if (currentArena == 0)
        {
            return;
        }

        currentArena--;
        if (NextMissionLineHandler != null)
        {
            NextMissionLineHandler.Reset();
        }
		ChooseDifficulty();
		UpdateDifficultyUI();
		// Missions are fetched here before repopulating, since PrepareDataAndPopulateMap reads
		// campaignMissions.
		campaignMissions = GlobalAppData.instance.RequestCampaignMission(currentArena, campaignDifficulty);
        PrepareDataAndPopulateMap();
		UpdateNextMapDisplay ();
    }
    
    public void NextCampaign()
    {
        //Cannot go higher than user progress
        if (currentArena == maxArenaLevel)
        {
            return;
        }

        currentArena++;
        if (NextMissionLineHandler != null)
        {
            NextMissionLineHandler.Reset();
        }
		ChooseDifficulty();
		UpdateDifficultyUI();
		campaignMissions = GlobalAppData.instance.RequestCampaignMission(currentArena, campaignDifficulty);
        PrepareDataAndPopulateMap();
		UpdateNextMapDisplay ();
    }

	private void UpdateNextMapDisplay() {
		if (nextMapArrow != null && nextMapBlockedTF != null) {
			nextMapArrow.SetActive (currentArena != maxArenaLevel);
			nextMapBlockedTF.gameObject.SetActive (currentArena == maxArenaLevel);
            // At the last campaign the blocked label says more is coming; otherwise the sector is
            // locked by progress.
            nextMapBlockedTF.text = GlobalAppData.instance.globalVariableDictionary.campaignCount() - 1 == currentArena ? StringUtility.GetLocalizedString("sectorComingSoon") : StringUtility.GetLocalizedString("lockedSector");
        }
	}

	public void OnDifficultyTogglePressed() {
		this.campaignDifficulty = campaignDifficulty == 0 ? 1 : 0;
		UpdateDifficultyUI();
		// False keeps the current arena while the difficulty changes.
		GetMissionsAndPopulateMap(false);
	}

	private GameObject MapCameraGO { get { return MapCamera.gameObject; } }

	CampaignMapTargetElement SelectedMissionElement { get { return SelectedMissionIndex != null ? MapTargets [SelectedMissionIndex.Value] : null; } }

}
