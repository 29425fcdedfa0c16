/*
 * Decides when a match is won. In Setup, MatchDefinition maps three configured condition types to
 * small IMatchCondition classes and listens to both players' base, bunker and neutral-building
 * events. Each such event re-tests the immediate-win and overtime-win conditions and raises the
 * event for every one that holds, so both can fire from a single change. The go-to-overtime
 * condition is evaluated only when a caller reads its property. Each condition compares fields of
 * the two players, some of them against a reference value from the configuration.
 */
using System;
using UnityEngine;
using Warzone;

public class MatchCond_Always : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        return true;
    }
}

public class MatchCond_BothPlayersLessThanAmountConqueredTowers : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        // Uses only refValue1 as the threshold and is true when both counts are strictly below it:
        // counts 1 and 2 with refValue1 3 give true.
        return player1.OwnedNeutralBuildingsCnt < refValue1 && player2.OwnedNeutralBuildingsCnt < refValue1;
    }
}

public class MatchCond_EqualBattlePoints : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        return player1.BattlePointsCount == player2.BattlePointsCount;
    }
}

public class MatchCond_Never : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        return false;
    }
}

public class MatchCond_PlayerBaseDestroyed : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        // True as soon as either player's base is destroyed.
        if(player1.BaseDestroyed || player2.BaseDestroyed)
        {
            return true;
        }

        return false;
    }
}

public class MatchCond_PlayerHasMoreBunkers : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        // True whenever the destroyed base tower counts differ, regardless of which player leads.
        return player1.DestroyedBaseTowersCnt != player2.DestroyedBaseTowersCnt;
    }
}

public class MatchCond_PlayerHasMoreConqueredTowers : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        // True whenever the owned neutral building counts differ; the result does not say which
        // player has more.
        return player1.OwnedNeutralBuildingsCnt != player2.OwnedNeutralBuildingsCnt;
    }
}

public class MatchCond_PlayerOwnsAmountOfTowers : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        // True when either player owns exactly refValue1 neutral buildings; owning more than that
        // does not match.
        return player1.OwnedNeutralBuildingsCnt == refValue1 || player2.OwnedNeutralBuildingsCnt == refValue1;
    }
}

public class MatchCond_PlayersEqualAmountOfBunkers : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        return player1.DestroyedBaseTowersCnt == player2.DestroyedBaseTowersCnt;
    }
}

public class MatchCond_PlayersEqualAmountOfConqueredTowers : IMatchCondition
{
    public bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2)
    {
        return player1.OwnedNeutralBuildingsCnt == player2.OwnedNeutralBuildingsCnt;
    }
}

[Serializable]
public class MatchDefinition
{
    /// <summary>
    /// Initialized with empty handlers so they can be invoked when nothing has subscribed.
    /// </summary>
    public event Action OnImmediateWinConditionFullfilled = () => { };
    public event Action OnOvertimeWinConditionFullfilled = () => { };

    Player Player1;
    Player Player2;

    /// <summary>
    /// Serialized selections hold the condition type and reference values; Setup builds the
    /// matching implementations from them.
    /// </summary>
    public MatchConditionDefinition ImmediateWinConditionSelection;
    public MatchConditionDefinition OvertimeWinConditionSelection;
    public MatchConditionDefinition GoToOvertimeConditionSelection;
    IMatchCondition ImmediateWinCondition;
    IMatchCondition OvertimeWinCondition;
    IMatchCondition GoToOvertimeCondition;

    /// <summary>
    /// Valid only after Setup has built ImmediateWinCondition.
    /// </summary>
    public bool ImmediateWinConditionFullfilled
    {
        get { return ImmediateWinCondition.CheckIfFullfilled(Player1, Player2, ImmediateWinConditionSelection.ReferenceValue1, ImmediateWinConditionSelection.ReferenceValue2); }
    }

    public bool OvertimeWinConditionFullfilled
    {
        get { return OvertimeWinCondition.CheckIfFullfilled(Player1, Player2, OvertimeWinConditionSelection.ReferenceValue1, OvertimeWinConditionSelection.ReferenceValue2); }
    }

    public bool GoToOvertimeConditionFullfilled
    {
        get { return GoToOvertimeCondition.CheckIfFullfilled(Player1, Player2, GoToOvertimeConditionSelection.ReferenceValue1, GoToOvertimeConditionSelection.ReferenceValue2); }
    }

    /// <summary>
    /// Must be called before any condition property is read. Calling it again subscribes the
    /// handlers a second time, so each player event would test the conditions twice.
    /// </summary>
    public void Setup(Player player1, Player player2)
    {
        Player1 = player1;
        Player2 = player2;

        Player1.OnBaseDestroyed += HandlePlayerBaseDestroyed;
        Player1.OnBaseTowerDestroyed += HandlePlayerBunkerDestroyed;
        Player1.OnNeutralBuildingClaimed += HandleNeutralBuildingClaimed;
        Player2.OnBaseDestroyed += HandlePlayerBaseDestroyed;
        Player2.OnBaseTowerDestroyed += HandlePlayerBunkerDestroyed;
        Player2.OnNeutralBuildingClaimed += HandleNeutralBuildingClaimed;

        // Implementations are chosen from the serialized selections at this point; later changes
        // to ConditionType are not picked up.
        ImmediateWinCondition = GetImplementationForSelection(ImmediateWinConditionSelection.ConditionType);
        OvertimeWinCondition = GetImplementationForSelection(OvertimeWinConditionSelection.ConditionType);
        GoToOvertimeCondition = GetImplementationForSelection(GoToOvertimeConditionSelection.ConditionType);
    }

    void HandleNeutralBuildingClaimed(PlayerSlot slot, Entity obj)
    {
        TestIfAnyConditionIsFullfilled();
    }

    /// <summary>
    /// All three handlers ignore their arguments and only re-test, because every condition reads
    /// the players' current counters directly.
    /// </summary>
    void HandlePlayerBunkerDestroyed(PlayerSlot ignoredSlot, float ignoredVal)
    {
        TestIfAnyConditionIsFullfilled();
    }

    void HandlePlayerBaseDestroyed(PlayerSlot obj)
    {
        TestIfAnyConditionIsFullfilled();
    }

    void TestIfAnyConditionIsFullfilled()
    {
        // Immediate and overtime are tested independently with no else, so one event can raise
        // both events.
        if (ImmediateWinConditionFullfilled)
        {
            OnImmediateWinConditionFullfilled();
        }

        if (OvertimeWinConditionFullfilled)
        {
            OnOvertimeWinConditionFullfilled();
        }
    }

    IMatchCondition GetImplementationForSelection(MatchConditionType selection)
    {
        switch (selection)
        {
            case MatchConditionType.Never:
                return new MatchCond_Never();
            case MatchConditionType.Always:
                return new MatchCond_Always();
            case MatchConditionType.PlayerBaseDestroyed:
                return new MatchCond_PlayerBaseDestroyed();
            case MatchConditionType.PlayersEqualAmountOfBunkers:
                return new MatchCond_PlayersEqualAmountOfBunkers();
            case MatchConditionType.PlayersEqualAmountOfConqueredTowers:
                return new MatchCond_PlayersEqualAmountOfConqueredTowers();
            case MatchConditionType.PlayerHasMoreBunkers:
                return new MatchCond_PlayerHasMoreBunkers();
            case MatchConditionType.PlayerHasMoreConqueredTowers:
                return new MatchCond_PlayerHasMoreConqueredTowers();
            case MatchConditionType.PlayerOwnsAmountOfConqueredTowers:
                return new MatchCond_PlayerOwnsAmountOfTowers();
            case MatchConditionType.BothPlayersLessThanAmountConqueredTowers:
                return new MatchCond_BothPlayersLessThanAmountConqueredTowers();
            case MatchConditionType.BothPlayersEqualBattlePoints:
                return new MatchCond_EqualBattlePoints();
            // Unknown types are logged and yield null.
            default:
                Debug.LogError("MathcDefinition: Unhandled Condition-Selection: " + selection);
                return null;
        }
    }
}
