/*
 * Shows a mission's info panel next to a campaign map target. Setup stores the mission data and
 * creates a UIElementToWorldPosMapper that ties this element to the target through the given
 * camera and Offset. It then fills the texts, reward and stars once. Update repositions the panel
 * through that mapper every frame, so Setup must run before the first Update. SetActivation drives
 * the Animator's "Active" bool.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionTargetInfoElement : MonoBehaviour
{
    public Animator Animator; 
    public Vector2 Offset; 
    private CampaignMapTargetElement TargetRepresenting; 
    private UIElementToWorldPosMapper UIToWorldPosMapper;

    [SerializeField]
    protected Text missionNameTF;

    [SerializeField]
    protected Text enemyNameTF;

    [SerializeField]
    protected Image rewardIcon;

    [SerializeField]
    protected Text rewardNameTF;

    [SerializeField]
    protected Text rewardAmountTF;

    [SerializeField]
    protected Image[] completionIcons;

    [SerializeField]
    protected Button confirmButton;

    protected bool bActive;

    private missionData data;
    
    public void Setup (CampaignMapTargetElement target, Camera refCamera, missionData data, int starCount, bool bActive)
    {
        TargetRepresenting = target;
        this.data = data;
        this.bActive = bActive;
        UIToWorldPosMapper = new UIElementToWorldPosMapper();
        UIToWorldPosMapper.Setup (TargetRepresenting.gameObject,gameObject,refCamera, Offset);
        UpdateUI(starCount,bActive);
    }

    private void UpdateUI(int starCount, bool bActive)
    {
        missionNameTF.text = StringUtility.GetMissionName(data.uniqueID);
        enemyNameTF.text = data.enemyName;
        // Only reward3 is displayed. A missing or unknown id logs a warning and leaves the reward
        // icon and texts as they were.
        if (string.IsNullOrEmpty(data.reward3)){
            Debug.LogWarning("NO REWARD ID FOR MISSION : " + data.uniqueID);
        }else {
            if (GlobalAppData.instance.rewardDictionary.ContainsKey(data.reward3)) {
                rewardData reward = GlobalAppData.instance.rewardDictionary[data.reward3];
                string amountText = string.Empty;

                // Reward types "lb" and "plb" show no amount. Every other type shows it as, for
                // example, "x5".
                if (!reward.type.Equals("lb") && !reward.type.Equals("plb")) {
                    amountText = "x" + reward.amount.ToString (); 
                }
                RewardUIConfig uiConfig = GlobalAppData.instance.getIconAndNameForReward(reward);

                rewardIcon.sprite = uiConfig.icon;
                rewardNameTF.text = uiConfig.name;
                rewardAmountTF.text = amountText;
            }else {
                Debug.LogWarning("REWARD DICTIONARY DOES NOT CONTAIN THE KEY : " + data.reward3);
            }
        }
        // The confirm button can only be pressed for missions set up as active.
        confirmButton.interactable = bActive;

        // With starCount 2 and three icons, the first two are shown and the third is hidden.
        for (int i = 0; i < completionIcons.Length; i++) {
            completionIcons [i].gameObject.SetActive (i < starCount);
        }
    }


    public virtual void SetActivation(bool newActivationState){
        if (Animator != null) {
            Animator.SetBool ("Active", newActivationState);
        }else {
            Debug.LogWarning ("Missing Animtator on MissionTargetInfoElement!");
        }
    }
    private void Update () {
        UIToWorldPosMapper.UpdatePosition();
    }
}
