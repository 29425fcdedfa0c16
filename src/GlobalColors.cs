/*
 * Holds colors set on the component; the first instance whose Start runs becomes the static
 * Instance.
 */
using UnityEngine;

public class GlobalColors : MonoBehaviour {
	public static GlobalColors Instance;

	public Color BlockedColor;
	public Color[] CardRarityColors;
	public Color[] CardRarityRimColors;
    public Color HeroUnitColor;

	void Start () {
		if (Instance == null) {
			Instance = this;
		}
	}
}
