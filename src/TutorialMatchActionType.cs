/// <summary>
/// Lists the scripted actions a tutorial match step can perform, from dialogs and pauses to
/// indicators, drop zones, energy and unit creation. Values are numbered implicitly by order, so
/// inserting one shifts all later numbers.
/// </summary>
public enum TutorialMatchActionType
{
    ShowDialogForNUFStep,
    PauseMatch,
    ResumeMatch,
    SetPlayerUIVisibility,
    GoToNUFStep,
    ShowIndicator,
    ShowOverlayMessage,
    SetEnemyAIActivation,
    HideAllIndicators,
    PlayAnimation,
    StopAllAnimations,
    RemoveIndicatorWithId,
    SetGameObjectState,
    TakeDropZonesFromPlayer,
    GiveDropZoneToPlayer,
    SetTaggedObjectLayer,
    RestartMatch,
    AddMsgToDialogBox,
    Test,
    LimitPlayableCards,
    SetPlayerDeckCycle,
    WaitForSeconds,
    GiveHeroEnergy,
    CreateUnit,
    SetPlayerEnergy,
    SetEnemyAICardEnergyTarget,
    SetConquerSpeed
}
