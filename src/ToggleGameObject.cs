/*
 * Switches between two icons so exactly one is active: activeIcon when true, inactiveIcon when
 * false.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleGameObject : MonoBehaviour {
    [SerializeField] private GameObject activeIcon;
    [SerializeField] private GameObject inactiveIcon;

    public void Initialise(bool bActive) {
        activeIcon.SetActive(bActive);
        inactiveIcon.SetActive(!bActive);
    }
}
