/*
 * Holds a target object and a scene-name constant; Start is empty.
 */
using UnityEngine;

public class ActivateInMainMenu : MonoBehaviour
{
    private const string MAIN_MENU_NAME = "IntroScene";
    public GameObject Target;

    // Use this for initialization
    void Start()
    {
    }
}
