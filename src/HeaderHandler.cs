/*
 * Keeps the header's experience, soft-currency and hard-currency counters in step with rewards,
 * and can fly a reward icon from a screen point to the matching counter. Initialise must run
 * first: it seeds the displays from the player profile and creates the spawner that the positioned
 * overloads need. Each Add method forwards the gain to its display, and the overloads that take a
 * position also call AddFloatingIcon with that counter's target transform.
 */
using UnityEngine;

public class HeaderHandler : MonoBehaviour
{

    [SerializeField]
	private XPDisplayHandler xpDisplay;

    [SerializeField]
	private StatHandler scDisplay;

    [SerializeField]
    private StatHandler hcDisplay;

    [SerializeField]
    private float offset = 2f;

    [SerializeField]
    private GameObject HeaderBlocker;

    [SerializeField]
    private FloatingElementHandler floatingElementHandler;

    [SerializeField]
    private Transform xpTargetPos;

    [SerializeField]
    private Transform hcTargetPos;

    [SerializeField]
    private Transform scTargetPos;

    [SerializeField]
    private Canvas canvas;

    private FloatingElementSpawner FloatingElementSpawner;

    /// <summary>
    /// These read what the displays currently hold rather than the profile, and the int casts drop
    /// any fraction.
    /// </summary>
    public int DisplayedSCAmount { get { return (int)scDisplay.CurrentValue;} }
    public int DisplayedHCAmount { get { return (int)hcDisplay.CurrentValue;} }
    public int DisplayedXPAmount { get { return xpDisplay.CurrentValue; } }

    public void Initialise()
    {
        xpDisplay.UpdateXPDisplay(-1f);
		// Each currency display gets the profile total as both arguments, which is the same first
		// argument the Add methods pass alongside the gain.
		scDisplay.AddAmount((int)GlobalAppData.instance.playerProfile.softCurrency, (int)GlobalAppData.instance.playerProfile.softCurrency );
        hcDisplay.AddAmount((int)GlobalAppData.instance.playerProfile.hardCurrency, (int)GlobalAppData.instance.playerProfile.hardCurrency);

        // The spawner exists only after this line, so calling a positioned overload or
        // AddFloatingIcon before Initialise throws a NullReferenceException.
        FloatingElementSpawner = new FloatingElementSpawner();
    }
    
    public void AddXP(int amount)
    {
        xpDisplay.AddXP(amount);
    }

    public void AddXP(int amount, Vector2 position)
    {
        xpDisplay.AddXP(amount);
        AddFloatingIcon(FloatingElementHandler.RewardType.XP, position, xpTargetPos.position, amount);
    }

    public void AddSC(int amount)
    {
        // The profile total is read here and passed with the gain; this method does not change the
        // profile itself.
        scDisplay.AddAmount((int)GlobalAppData.instance.playerProfile.softCurrency, amount);
    }

    public void AddSC(int amount, Vector2 position)
    {
        scDisplay.AddAmount((int)GlobalAppData.instance.playerProfile.softCurrency, amount);
        AddFloatingIcon(FloatingElementHandler.RewardType.SC, position, scTargetPos.position, amount);
    }

    public void AddHC(int amount)
    {
        hcDisplay.AddAmount((int)GlobalAppData.instance.playerProfile.hardCurrency, amount);
    }

    public void AddHC(int amount, Vector2 position)
    {
        hcDisplay.AddAmount((int)GlobalAppData.instance.playerProfile.hardCurrency, amount);
        AddFloatingIcon(FloatingElementHandler.RewardType.HC, position, hcTargetPos.position, amount);
    }

    public void AddFloatingIcon(FloatingElementHandler.RewardType rewardType, Vector3 startPos, Vector3 targetPos, int amount)
    {
        // Positions from the Vector2 overloads widen to Vector3 with z set to 0.
        FloatingElementSpawner.Spawn(rewardType, startPos, targetPos, amount, canvas);
    }

    public void SetInteractableState(bool newState)
    {
        // The blocker is active exactly when the header should refuse input, so passing true hides
        // it.
        HeaderBlocker.SetActive(!newState);
    }

}
