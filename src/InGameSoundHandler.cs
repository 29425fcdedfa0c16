/*
 * Plays a one-off warning sound when the match timer drops below 10 seconds, and stops it when the
 * match ends. It subscribes to Level time and state events in Start, so Level.Instance must exist
 * by then. Two flags let each warning play at most once per component: the overtime cue while the
 * state is Overtime, the end cue otherwise.
 */
using UnityEngine;

public class InGameSoundHandler : MonoBehaviour
{
    private bool nearlyOvertimeSoundPlayed = false;
    private bool nearlyEndSoundPlayed = false;

    AudioObject NearlyOvertimeAudioObject;
    AudioObject NearlyEndAudioObject;

    void Start ()
    {
        Level.Instance.OnGameTimeChanged += HandleGameTimeChanged;
        Level.Instance.OnGameStateChanged += HandleGameStateChanged;
    }

    void HandleGameTimeChanged(float time)
    {
        if (Level.Instance.CurrentGameState == MatchState.Overtime)
        {
            if (time < 10 && !nearlyOvertimeSoundPlayed)
            {
                NearlyOvertimeAudioObject = SoundManager.instance.PlaySound(SoundManager.SoundId.ShortBeforeOvertime, 1f, false);
                nearlyOvertimeSoundPlayed = true;
            }
        }
        else
        {
            if (time < 10 && !nearlyEndSoundPlayed)
            {
                NearlyEndAudioObject = SoundManager.instance.PlaySound(SoundManager.SoundId.ShortBeforeEnd, 1f, false);
                nearlyEndSoundPlayed = true;
            }
        }
    }

    void HandleGameStateChanged(MatchState state)
    {
        // Only handles that were actually assigned are stopped; the flags show which of the two
        // sounds has played.
        if (state == MatchState.Over)
        {
            if (nearlyOvertimeSoundPlayed)
            {
                SoundManager.instance.StopSound(NearlyOvertimeAudioObject);
            }

            if (nearlyEndSoundPlayed)
            {
                SoundManager.instance.StopSound(NearlyEndAudioObject);
            }
        }
    }
}
