/// <summary>
/// Pairs a WeaponEffectDefinition with the PlayerSlot that deals the effect.
/// </summary>
public class WeaponEffect
{
    public PlayerSlot SlotDealingEffect;
    public WeaponEffectDefinition WeaponEffectDefinition;

}
