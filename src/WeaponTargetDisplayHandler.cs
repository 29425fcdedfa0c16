/*
 * Switches between two icon groups. One shows the weapon-target icon chosen from the ground and
 * air flags, the other shows the unit-type icon chosen by index. Each method hides the whole other
 * group before showing its own icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponTargetDisplayHandler : MonoBehaviour
{
    [SerializeField] private Image[] targetIcons;
    [SerializeField] private Image[] unitTypeIcons;

    public void UpdateWeaponTargetIcon(bool bAttackGround, bool bAttackAir, bool bAttackBuilding)
    {
        foreach (Image image in unitTypeIcons)
        {
            image.gameObject.SetActive(false);
        }

        // Ground only gives index 0, air only 1, both 2, and neither 3; if targetIcons has fewer
        // than four entries, the neither case shows no icon.
        int index = 3;
        if (bAttackGround && !bAttackAir)
        {
            index = 0;
        }
        else if (!bAttackGround && bAttackAir)
        {
            index = 1;
        }
        else if (bAttackGround && bAttackAir)
        {
            index = 2;
        }

        for (int i = 0; i < targetIcons.Length; ++i)
        {
            targetIcons[i].gameObject.SetActive(index == i);
        }
    }

    public void UpdateUnitTypeIcons(int index)
    {
        foreach (Image image in targetIcons)
        {
            image.gameObject.SetActive(false);
        }

        for (int i = 0; i < unitTypeIcons.Length; ++i)
        {
            // An index outside the array, such as -1, hides every unit-type icon.
            unitTypeIcons[i].gameObject.SetActive(i == index);
        }
    }
}
