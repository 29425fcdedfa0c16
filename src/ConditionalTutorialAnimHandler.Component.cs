/*
 * Pairs a tutorial id with the GameObject that UIManager shows or hides for it.
 */
using UnityEngine;

public class ConditionalTutorialAnimHandler : MonoBehaviour
{
    public GameObject anim;
    public string id;
}
