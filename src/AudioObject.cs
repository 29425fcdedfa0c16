/*
 * Plays a clip on a pooled AudioSource and hands the object back to its pool on a timer. Play sets
 * the clip, volume and loop flag; for a non-looping clip it also schedules a return one second
 * after the clip ends, while a looping clip stays out until Stop is called. Stop replaces any
 * pending return with a volume fade and a new return one second after the fade. Returning raises
 * OnRemove before FireOnRelease, and OnDestroy raises OnRemove and stops the pending timer.
 */
using System;
using System.Collections;
using MisaLio;
using MisaLio.Base;
using UnityEngine;

public class AudioObject : PoolableObject
{
    public AudioSource AudioSource;

    /// <summary>
    /// Starts with an empty delegate, so it can be raised without a null check.
    /// </summary>
    public event Action<AudioObject> OnRemove = delegate{  };

    private InvokedAction ReturnToPoolInvoke;
    private bool          IsLooping;

    public float ClipLength     => AudioSource.clip.length;

    public void Play(AudioClip clip, float volume = 1, bool loop = false)
    {
        AudioSource.clip        = clip;
        AudioSource.volume      = volume;
        AudioSource.loop        = loop;
        IsLooping               = loop;

        if (!IsLooping)
        {
            // For example, a 3 s clip is returned to the pool 4 s after Play.
            ReturnToPoolInvoke  = Invoker.InvokeAction(delegate { ReturnToPool(); }, ClipLength + 1);
        }

        AudioSource.Play();
    }

    /// <summary>
    /// blendet den Clip aus und gibt das Objekt danach in den Pool
    /// </summary>
    /// <param name="fade"></param>
    public void Stop(float fade = 0)
    {
        if (ReturnToPoolInvoke != null)
        {
            ReturnToPoolInvoke.Stop();
        }

        // The fade starts from whatever volume is current.
        StartCoroutine(Co_Fade(AudioSource.volume, 0, fade));

        ReturnToPoolInvoke = Invoker.InvokeAction(delegate
        {
            ReturnToPool();
        }, fade + 1);
    }

    /// <summary>
    /// Fades linearly by elapsed time. For example, from 0.8 over 2 s, after 1 s the volume is 0.8
    /// + (-0.8 * 0.5) = 0.4. A fadeTime of zero or less sets the target volume and stops at once.
    /// </summary>
    private IEnumerator Co_Fade(float startVol, int targetVol, float fadeTime)
    {
        if (fadeTime <= 0)
        {
            AudioSource.volume  = targetVol;
            AudioSource.Stop();
        }
        else
        {
            float totalVolDiff = targetVol - startVol;
            float passedTime = 0;
            while (passedTime < fadeTime)
            {
                passedTime                  += Time.deltaTime;
                float timeNormalized         = passedTime / fadeTime;
                float newVol                 = startVol + totalVolDiff * timeNormalized;
                AudioSource.volume          = newVol;
                yield return null;
            }
            AudioSource.Stop();
        }
        yield return null;
    }

    private void ReturnToPool()
    {
        OnRemove(this);
        FireOnRelease();
    }

    private void OnDestroy()
    {
        OnRemove(this);

        if (ReturnToPoolInvoke != null)
        {
            ReturnToPoolInvoke.Stop();
            ReturnToPoolInvoke = null;
        }
    }
}
