using System;

/// <summary>
/// One entry of EntityControlBehaviour_Attacking's per-mode activation list.
/// </summary>
[Serializable]
public class GameModeToActivationTypeMapping
{
    public GameMode GameMode;
    public AttackActivationType ActivationType;
}
