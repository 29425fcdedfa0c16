/*
 * On start, tints an attached Image to (0, 0.5, 0, 0.5), which is half green with half alpha.
 */
using UnityEngine;
using UnityEngine.UI;

class UpdaterPanel : MonoBehaviour
{
    void Start ()
    {
        Image img = GetComponent<Image>();
        if (img)
            img.color = Color.green * 0.5f;
    }
}
