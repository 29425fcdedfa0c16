/*
 * Every frame, enables ControlledListener only when no other enabled AudioListener is found in the
 * scene, so it acts as a fallback listener.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckForMultipleAudioListeners : MonoBehaviour
{
    public AudioListener ControlledListener;

    // Update is called once per frame
    void Update ()
    {
        List<AudioListener> l = new List<AudioListener>(FindObjectsOfType<AudioListener>());
        bool SceneListenerExists = false;
        foreach (AudioListener AL in l)
        {
            if (AL != ControlledListener && AL.enabled)
                SceneListenerExists = true;
        }
        ControlledListener.enabled = !SceneListenerExists;
    }
}
