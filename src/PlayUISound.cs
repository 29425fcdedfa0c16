/*
 * Plays a UI sound through SoundManager, using the enum value's name as the sound key.
 */
using UnityEngine;

public class PlayUISound : MonoBehaviour
{
    public SoundManager.UISounds sound;

    public void playSound()
    {
        SoundManager.instance.PlaySound(sound.ToString());
    }
}
