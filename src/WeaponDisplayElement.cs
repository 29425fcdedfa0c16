/*
 * Fills a weapon's stat panel from its attack data and projectile. Damage projectiles set range,
 * fire rate, damage with its maximum, tower damage, area radius and damage per second, and zero
 * the heal amount. Heal projectiles set the heal amount and zero the damage stats.
 * InitialiseAndShowUpgrades passes each stat the figure for level minus one and the figure for the
 * given level, optionally animated, while a projectile of any other type leaves every stat element
 * untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponDisplayElement : MonoBehaviour {

	[SerializeField] private Text weaponNameTF;
	[SerializeField] private WeaponTargetDisplayHandler targetDisplayIcon;
	[SerializeField] private StatDisplayElement rangeStat;
	[SerializeField] private StatDisplayElement fireRateStat;
	[SerializeField] private StatDisplayElement damageStat;
	[SerializeField] private StatDisplayElement towerDamageStat;
	[SerializeField] private StatDisplayElement areaDamageRadiusStat;
	[SerializeField] private StatDisplayElement healAmountStat;
	[SerializeField] private StatDisplayElement DPSStat;

	public void Initialise(IUniqueId projectile, attackData weapon, bool bIsHeroUnit = false, bool bIsOpponent = false, int level = 1, float spellLifeTime = 0) {

		weaponNameTF.text = StringUtility.GetLocalizedString(weapon.uniqueID);
		targetDisplayIcon.UpdateWeaponTargetIcon(weapon.bAttackGround, weapon.bAttackAir, weapon.bAttackBuilding);

		// The is check guarantees that the as cast below yields a non-null damageData.
		if (projectile is damageData) {
			damageData damData = (System.Object)projectile as damageData;
			float currDamage = damData.TotalDamage(level);
			float maxDamage = damData.TotalMaxDamage(level);

			rangeStat.Initialise(weapon.range);
			fireRateStat.Initialise(weapon.attackSpeed);
			damageStat.Initialise(currDamage, maxDamage, 0);
			towerDamageStat.Initialise(damData.TotalTowerDamage(level));
			areaDamageRadiusStat.Initialise(damData.areaDamageRadius);
			// Damage per second divides current damage by spellLifeTime when one is given,
			// otherwise by attackSpeed; for example, 100 damage with attackSpeed 2 gives 50. An
			// attackSpeed of 0 shows 0 in both cases.
			if (spellLifeTime > 0) DPSStat.Initialise(weapon.attackSpeed > 0 ? currDamage / spellLifeTime : 0); // Damage per second
			else DPSStat.Initialise(weapon.attackSpeed > 0 ? currDamage / weapon.attackSpeed : 0); // Damage per second
			healAmountStat.Initialise(0);
		}
		else if (projectile is healData) {
			healData healData = (System.Object)projectile as healData;
			rangeStat.Initialise(weapon.range);
			fireRateStat.Initialise(weapon.attackSpeed);
			healAmountStat.Initialise(healData.TotalHeal(level));
			DPSStat.Initialise(0);
			damageStat.Initialise(0);
			towerDamageStat.Initialise(0);
			areaDamageRadiusStat.Initialise(0);
		}

	}

	public void InitialiseAndShowUpgrades(IUniqueId projectile, attackData weapon, int level, bool bAnimate = true, float spellLifeTime = 0) {

		int currLevel = level;
		// nextLevel holds level minus one and is passed as the first figure, with the given level
		// as the second.
		int nextLevel = currLevel - 1;
		weaponNameTF.text = StringUtility.GetLocalizedString(weapon.uniqueID);
		targetDisplayIcon.UpdateWeaponTargetIcon(weapon.bAttackGround, weapon.bAttackAir, weapon.bAttackBuilding);

		if (projectile is damageData) {
			damageData damData = (System.Object)projectile as damageData;
			rangeStat.Initialise(weapon.range, weapon.range, 0, 0, bAnimate);
			fireRateStat.Initialise(weapon.attackSpeed, weapon.attackSpeed, 0, 0, bAnimate);
			damageStat.Initialise(damData.TotalDamage(nextLevel), damData.TotalDamage(currLevel), damData.TotalMaxDamage(nextLevel), damData.TotalMaxDamage(currLevel), bAnimate);
			towerDamageStat.Initialise(damData.TotalTowerDamage(nextLevel), damData.TotalTowerDamage(currLevel), 0, 0, bAnimate);
			areaDamageRadiusStat.Initialise(damData.areaDamageRadius, damData.areaDamageRadius, 0, 0, bAnimate);
			
			// Adding 0.5 before the int cast rounds the positive quotient to nearest: 25 / 0.8 =
			// 31.25 becomes 31, while 31.6 would become 32. Both figures follow the same divisor
			// rule as Initialise.
			if (weapon.attackSpeed > 0) {
				if (spellLifeTime > 0) DPSStat.Initialise((int)((damData.TotalDamage(nextLevel) / spellLifeTime) + 0.5f), (int)((damData.TotalDamage(currLevel) / spellLifeTime) + 0.5f), 0, 0, bAnimate);
				else DPSStat.Initialise((int)((damData.TotalDamage(nextLevel) / weapon.attackSpeed) + 0.5f), (int)((damData.TotalDamage(currLevel) / weapon.attackSpeed) + 0.5f), 0, 0, bAnimate); // Damage per second	
			}
			else
				DPSStat.Initialise(0, 0, 0, 0);

			healAmountStat.Initialise(0);
		}
		else if (projectile is healData) {
			healData healData = (System.Object)projectile as healData;

			rangeStat.Initialise(weapon.range, weapon.range, 0, 0, bAnimate);
			fireRateStat.Initialise(weapon.attackSpeed, weapon.attackSpeed, 0, 0, bAnimate);
			healAmountStat.Initialise(healData.TotalHeal(nextLevel), healData.TotalHeal(currLevel), 0, 0, bAnimate);
			// These calls omit bAnimate, so they use that parameter's default.
			DPSStat.Initialise(0, 0, 0, 0);
			damageStat.Initialise(0, 0, 0, 0);
			towerDamageStat.Initialise(0, 0, 0, 0);
			areaDamageRadiusStat.Initialise(0, 0, 0, 0);
		}

	}

}
