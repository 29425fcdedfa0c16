/*
 * An arc-shaped shot that deals its damage during Setup rather than on impact, to an arc aimed at
 * the target entity.
 */
using Warzone.Helper;

public class Shotgun : ProjectileBase
{
	protected override void Setup(UnityEngine.Vector3 targetPos, PlayerSlot ownSlot, PlayerSlot enemySlot, WeaponEffectDefinition dmgDef)
	{
		base.Setup(targetPos, ownSlot, enemySlot, dmgDef);
		// Needs AttackHandlerOrigin, so the entity Initialize overload must be called with a
		// handler.
		base.transform.rotation = AttackHandlerOrigin.transform.rotation;
		DealShotgunDamage();
	}

	private void DealShotgunDamage()
	{
		DealDamage();
	}

	protected override void DealDamage()
	{
		UnityEngine.Vector2 vector = base.transform.position;
		UnityEngine.Vector2 dir = TargetEntity.transform.position.ToVector2() - vector;
		float arcSize = DamageDefinition.ArcSize;
		float arcLength = DamageDefinition.ArcLength;
		// Unlike the base version, plays no hit effect and raises no hit or destroy event.
		DamageHandler.DealDamage(DealDamageConfig.GetConfigForArc(vector, dir, arcSize, arcLength, 1f));
	}
}
