/*
 * Shows the player's level, XP text and XP bar from GlobalAppData, and treats a change of level
 * between refreshes as a level-up. On a level-up it opens the level-up popup on whichever UI
 * manager exists and raises OnLevelUp. AddXP animates a gain by calling UpdateXPDisplay on a
 * repeating invoke until the lerp completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class XPDisplayHandler : MonoBehaviour
{
	[SerializeField] private Text lvlTF;
	[SerializeField] private Text xpTF;
	[SerializeField] private Image xpFillBar;

	private int xpAmount;
	private int xpIncrease;
	private int targetXP;

    private int previousLevel;

	private float lerpVal;
	private const float interval = 0.05f;
	private bool bUpdating;

    /// <summary>
    /// Starts with an empty handler, so invoking it never needs a null check.
    /// </summary>
    private event System.Action<int> OnLevelUp = (int newLevel) => { };

    void Awake()
    {
        OnLevelUp += AlmeliaDDNAManager.OnLevelUp;
    }

    void OnDestroy()
    {
        OnLevelUp -= AlmeliaDDNAManager.OnLevelUp;
        CancelInvoke();
    }

    public bool CheckInvoke()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so
        // pending invokes are cancelled instead of touching a dead object.
        if (this == null)
        {
            CancelInvoke();
            return false;
        }
        return true;
    }

    public void UpdateXPDisplay(float xp = -1)
	{
        if (!CheckInvoke())
        {
            return;
        }

        if (GlobalAppData.instance == null) { return; }

        playerLevelConfig nextLevel = GlobalAppData.instance.GetPlayerLevelInfo();

        if (nextLevel == null)
        {
            lvlTF.text = "MAX";
            xpTF.text = string.Empty;
            xpFillBar.fillAmount = 1f;
        }
        else
        {
            // Zero means no refresh has happened yet, so the first level seen is recorded without
            // a popup.
            if (previousLevel == 0)
            {
                previousLevel = nextLevel.playerLevel;
            }
            else if (previousLevel != nextLevel.playerLevel)
            {
                //LEVEL UP BROADCAST
                if (ClanCityUIHandler.instance != null)
                {
                    ClanCityUIHandler.instance.showPlayerLevelUpPopup();
                }
                else if (UIManager.instance != null)
                {
                    UIManager.instance.openPlayerLevelUpPopup();
                }

                OnLevelUp(nextLevel.playerLevel);

                previousLevel = nextLevel.playerLevel;
            }

            lvlTF.text = nextLevel.playerLevel.ToString();
            xpTF.text = GlobalAppData.instance.playerProfile.xp.ToString() + " / " + nextLevel.xpNext;

            // Progress within the current level: xpBase 100, xpNext 250 and 175 XP give 75 / 150 =
            // 0.5.
            float amount = (float)(GlobalAppData.instance.playerProfile.xp - nextLevel.xpBase) / (float)(nextLevel.xpNext - nextLevel.xpBase);
            xpFillBar.fillAmount = amount;
        }
    }

    public void AddXP(int amount)
	{
        if (!CheckInvoke())
        {
            return;
        }

        // A second gain while one is animating is only logged, and its amount is not applied.
        if (bUpdating)
		{
			Debug.LogWarning("TRYING TO UPDATE XP ON HEADER WHILE IT IS ALREADY ANIMATING");
		}
		else
		{
			bUpdating = true;
			xpIncrease = amount;
			targetXP = xpAmount + xpIncrease;
			InvokeRepeating("CountUpXP", interval, interval);
		}
	}
	private void CountUpXP()
	{
        if (!CheckInvoke())
        {
            return;
        }

        // Stepping before lerping makes a run about 20 ticks of 0.05, roughly one second.
        lerpVal += interval;
		float tempVal = Mathf.Lerp(xpAmount, targetXP, lerpVal);

		UpdateXPDisplay(tempVal);

		if (lerpVal >= 1f)
		{
			bUpdating = false;
			xpAmount = targetXP;
			targetXP = 0;
			lerpVal = 0f;
			CancelInvoke("CountUpXP");
		}
	}

	public int CurrentValue
	{
		get { return targetXP; }
	}
}
