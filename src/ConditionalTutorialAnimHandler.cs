/*
 * Pairs a string id with an animation GameObject so Unity can serialize both as one inspector
 * entry.
 */
using UnityEngine;
#pragma warning disable 0168	//variable declared but not used.
#pragma warning disable 0219	//variable assigned but not used.
#pragma warning disable 0414

[System.Serializable()]
public class ConditionalTutorialAnimHandler {
	[SerializeField]
	public string id;
	[SerializeField]
	public GameObject anim;
}
