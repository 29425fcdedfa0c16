/// <summary>
/// Effect prefabs an EntityView places at its entity (see PrefabMapping).
/// </summary>
public enum PrefabId
{
    SpawnEffect,
    DeathEffect,
    DoTEffect
}
