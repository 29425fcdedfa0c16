/*
 * Tutorial action that applies eight visibility flags from its serialized fields to the in-game
 * UI, with one IngameUI call per area, then finishes at once.
 */
using UnityEngine;

public class TMA_SetPlayerUIElementVisibility : TutorialMatchActionBase
{
    #region Properties

    public bool CommanderVisible_b
    {
        get;
        set;
    }

    public bool CardsVisible_b
    {
        get;
        set;
    }

    public bool EnemyUIVisible_b
    {
        get;
        set;
    }

    public bool TimeVisibile_b
    {
        get;
        set;
    }

    public bool EnergyVisible_b
    {
        get;
        set;
    }

    public bool IntroVisible_b
    {
        get;
        set;
    }

    public bool BattlePointsVisible_b
    {
        get;
        set;
    }

    public bool GameOverScreenVisibile_b
    {
        get;
        set;
    }

    #endregion

    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);
        // Fields 0 to 7 map in order to commander, cards, enemy UI, timer, energy bar, intro,
        // battle points and game-over screen; a nonzero value means visible.
        CommanderVisible_b = mapping.GetBoolAt(0);
        CardsVisible_b = mapping.GetBoolAt(1);
        EnemyUIVisible_b = mapping.GetBoolAt(2);
        TimeVisibile_b = mapping.GetBoolAt(3);
        EnergyVisible_b = mapping.GetBoolAt(4);
        IntroVisible_b = mapping.GetBoolAt(5);
        BattlePointsVisible_b = mapping.GetBoolAt(6);
        GameOverScreenVisibile_b = mapping.GetBoolAt(7);
    }

    public override void Activate()
    {
        // This call takes cards before commander, the reverse of their field order, so field 1 is
        // passed first and field 0 second.
        IngameUI.Instance.SetPlayerUIVisibility(CardsVisible_b, CommanderVisible_b);
        IngameUI.Instance.SetEnemyCommanderVisState(EnemyUIVisible_b);
        IngameUI.Instance.SetTimerVisibility(TimeVisibile_b);
        IngameUI.Instance.SetEnergyBarVisibility(EnergyVisible_b);
        IngameUI.Instance.SetIntroVisibility(IntroVisible_b);
        IngameUI.Instance.SetBattlePointerVisibility(BattlePointsVisible_b);
        // Every flag is applied on each activation, so an area that should not change must still
        // carry its current state in the fields.
        IngameUI.Instance.SetGameOverScreenVisibility(GameOverScreenVisibile_b);

        MarkActionAsFinished();
    }

    #endregion
}
