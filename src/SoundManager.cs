/*
 * Runs game audio from a single persistent instance: the first SoundManager to start becomes
 * instance and survives scene loads, and later ones destroy themselves. Music and sounds are
 * looked up by enum id in inspector-filled clip lists, then played on AudioObject instances
 * obtained from AssetProvider and parented under SoundRoot. One music object is kept at a time.
 * Each sound is tracked in ActiveAudioObjects until its OnRemove event removes it, which is how
 * StopSound turns away handles that are already gone.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Warzone;
using Warzone.Helper;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Unity stores these enum fields in the mapping lists by numeric value, so inserting or
    /// reordering members shifts existing inspector mappings. The member names are also the strings
    /// that PlaySound(string) accepts.
    /// </summary>
    public enum SoundId
    {
        NormalButton,
        UnitClicked,
        CloseButton,
        PurchaseButton,
        Upgrade,
        MapInit,
        MapSwitch,
        Reward,
        SwitchMission,
        ShortBeforeOvertime,
        ShortBeforeEnd
    }

    public enum MusicId
    {
        Menu,
        Match
    }

	public static SoundManager instance;

    [SerializeField] AudioSource MenuBackgroundMusic;

    [SerializeField] AudioObject AudioObjectPrefab;

    [SerializeField] List<MusicIdToClipMapping> MusicIdClipMapping;
    [SerializeField] List<SoundIdToClipMapping> SoundIdClipMapping;

	[SerializeField] Transform SoundRoot;
   
    AudioObject MusicAudioObject;
    List<AudioObject> ActiveAudioObjects;

    [Serializable]
    public struct SoundIdToAudioSourceMapping
    {
        public UISounds UISoundId;
        public AudioSource AudioSource;
    }

	public enum UISounds
	{
        NormalButton,
        UnitClicked,
        CloseButton,
        PurchaseButton,
        Upgrade,
        MapInit,
        MapSwitch,
        Reward,
        SwitchMission
    }

    [Serializable]
    public class SoundIdToClipMapping
    {
        public SoundId Id;
        public AudioClip Clip;
    }

    [Serializable]
    public class MusicIdToClipMapping
    {
        public MusicId Id;
        public AudioClip Clip;
    }

	void Start()
    {
		// instance is assigned only here in Start, so code that reads it before this object's
		// Start runs sees null.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad (gameObject);
			Setup ();
		}
		else
		{
			Destroy (gameObject);
		}
	}

	void Setup()
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so a stored 0 or no entry at all leaves
		// the AudioListener running, and any other value pauses all audio.
		bool bMute = PlayerPrefs.GetInt("MuteSound") == 0 ? true : false;
		AudioListener.pause = !bMute;

        ActiveAudioObjects = new List<AudioObject>();
    }

    #region Music Play/Stop
    void StartMenuBGM()
    {
        if (!MenuBackgroundMusic.isPlaying)
        {
            MenuBackgroundMusic.Play();
        }
    }

    void StopMenuBGM()
    {
        if (MenuBackgroundMusic.isPlaying)
        {
            MenuBackgroundMusic.Stop();
        }
    }

    public void PlayMusic(MusicId music)
    {
        var musicClipMapping = MusicIdClipMapping.Find(x => x.Id == music);

        if(musicClipMapping == null || musicClipMapping.Clip == null)
        {
            Debug.LogError("Unable to play Music. Id isn't mapped to an AudioClip!");
            return;
        }

        var shouldStartPlayback = false;
        if (MusicAudioObject != null)
        {
            // Asking for the clip that is already loaded does nothing, so repeated calls with the
            // same id do not restart the track.
            if(MusicAudioObject.AudioSource.clip != musicClipMapping.Clip)
            {
                MusicAudioObject.Stop();
                shouldStartPlayback = true;
            }
        }
        else
        {
            shouldStartPlayback = true;
        }

        if (shouldStartPlayback)
        {
            //Create Audio Object
            var audioObj = AssetProvider.Instance.GetAsset<AudioObject>(AudioObjectPrefab);
            audioObj.GetRootObject().transform.position = Vector3.zero;

            // Music loops at full volume and, unlike sounds, is neither added to
            // ActiveAudioObjects nor subscribed to OnRemove, so StopSound ignores it.
            audioObj.Play(musicClipMapping.Clip, 1f, true);
            audioObj.transform.parent = SoundRoot;

            MusicAudioObject = audioObj;
        }
    }

    public void StopMusic()
    {
        if(MusicAudioObject != null)
        {
            MusicAudioObject.Stop(2.0f);
            // Clearing the reference makes the next PlayMusic start a new object, even for the
            // same clip.
            MusicAudioObject = null;
        }
    }
    #endregion

    #region Audio Play/Stop
    public AudioObject PlaySound(string soundName, float volume = 1.0f, bool loop = false)
    {
        SoundId identifier;
        // Any exception from parsing, such as the one for an unknown name, is logged and becomes a
        // null return instead of propagating.
        try
        {
            identifier = EnumHelper.ParseValue<SoundId>(soundName);
        }
        catch (Exception)
        {
            Debug.LogError("Can't get sound-id from string: " + soundName);
            return null;
        }
        return PlaySound(identifier, volume, loop);
    }

    public AudioObject PlaySound(SoundId sound, float volume = 1.0f, bool loop = false)
    {
        if(AssetProvider.Instance == null)
        {
            Debug.LogError("Unable to play Audio. AssetProvider doesn't exist!");
            return null;
        }

        var soundClipMapping = SoundIdClipMapping.Find(x => x.Id == sound);

        if (soundClipMapping == null || soundClipMapping.Clip == null)
        {
            Debug.LogError("Unable to play Audio. Id isn't mapped to an AudioClip!");
            return null;
        }

        //Create Audio Object
        var audioObj = AssetProvider.Instance.GetAsset<AudioObject>(AudioObjectPrefab);
        audioObj.GetRootObject().transform.position = Vector3.zero;
        audioObj.OnRemove += RemoveFromActiveObjList;
        audioObj.Play(soundClipMapping.Clip, volume, loop);
        audioObj.transform.parent = SoundRoot;

        ActiveAudioObjects.Add(audioObj);

        return audioObj;
    }

    public void StopSound(AudioObject audioObj)
    {
        if (audioObj == null)
        {
            return;
        }

        // Handles whose OnRemove has already fired are no longer listed, so stopping them only
        // logs a message.
        if (!ActiveAudioObjects.Contains(audioObj))
        {
            Debug.Log("AudioObject to stop does not exist anymore.");
            return;
        }

        audioObj.Stop();
    }

    void RemoveFromActiveObjList(AudioObject removedObj)
    {
        // Unsubscribing keeps the handler from being attached twice if a later PlaySound hands out
        // the same AudioObject again.
        removedObj.OnRemove -= RemoveFromActiveObjList;
        ActiveAudioObjects.Remove(removedObj);
    }
    #endregion
}
