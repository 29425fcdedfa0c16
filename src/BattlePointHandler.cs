/*
 * Holds the chosen battle point rule and recomputes every player's points whenever a base is
 * destroyed, a base tower falls or a neutral building is claimed. Setup must run after
 * Level.Instance.Players is filled, because only the players present then get the event
 * subscriptions that drive the recalculation.
 */
using Warzone;
using UnityEngine;

public class BattlePointHandler
{
    public BattlePointCalculatorType SelectedType;
    public IBattlePointCalculator Calculator;

    public BattlePointHandler()
    {

    }

    /// <summary>
    /// Every player is recomputed, not just the one named in the event, because each player's score
    /// depends on the enemy's state.
    /// </summary>
    public void UpdatePlayerBattlePoints()
    {
        foreach (Player player in Level.Instance.Players)
        {
            int battlePoints = Calculator.CalculateBattlePointsForPlayer(player.Slot);
            player.SetBattlePoints (battlePoints);
        }
    }

    /// <summary>
    /// Only ConqueredEntities and DestroyedTowers map to a calculator; any other type logs an error
    /// and yields null, which Setup stores as Calculator.
    /// </summary>
    private IBattlePointCalculator GetCalculatorForType(BattlePointCalculatorType type)
    {
        switch (type)
        {
            case BattlePointCalculatorType.ConqueredEntities:
                return new BPCalc_ConqueredEntities ();
            case BattlePointCalculatorType.DestroyedTowers:
                return new BPCalc_DestroyedTowers ();
            default:
                Debug.LogError ("BattlePointHandler: No implementation known for type: " + type.ToString ());
                return null;
        }
    }

    public void Setup(BattlePointCalculatorType selectedType)
	{

        SelectedType = selectedType;

        Calculator = GetCalculatorForType(SelectedType);

        foreach (Player player in Level.Instance.Players)
        {
            player.OnBaseDestroyed += HandlePlayerBaseDestroyed;
            player.OnBaseTowerDestroyed += HandlePlayerBaseBuildingDestroyed;
            player.OnNeutralBuildingClaimed += HandlePlayerClaimedNeutralBuilding;
        }

    }

    private void HandlePlayerClaimedNeutralBuilding(PlayerSlot slot, Entity neutralBuildingEntity)
    {
        UpdatePlayerBattlePoints ();
    }

    private void HandlePlayerBaseBuildingDestroyed(PlayerSlot slot, float newBaseTowerCount)
    {
        UpdatePlayerBattlePoints ();
    }

    private void HandlePlayerBaseDestroyed(PlayerSlot playerSlot)
    {
        UpdatePlayerBattlePoints ();
    }

}
