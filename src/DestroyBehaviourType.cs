/// <summary>
/// Enumerates destroy behaviours, such as switching side or spawning units.
/// </summary>
public enum DestroyBehaviourType
{
	DestroyUnit,
	SwitchSide,
	DamageOnDeath,
	ShakeCamera,
	SpawnUnits
}
