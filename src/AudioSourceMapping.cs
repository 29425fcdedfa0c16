using System;
using UnityEngine;

/// <summary>
/// This class encapsulates a single unity audio source component, and it's corresponding specific sound tag.
/// This allows a simple configuraiton of looping specific sounds per entity, as well as triggering 
/// audio at a specific time - say, when an avatar fires a weapon.
/// </summary>
[Serializable]
public class AudioSourceMapping
{
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once FieldCanBeMadeReadOnly.Global
    public EntityViewSoundId Id;
    public AudioSource AudioSource; // The unity audio source component, the caller should be attaching this to an object.

	/// <summary>
	/// Leaves both fields at their defaults, so AudioSource stays null until it is assigned in the
	/// inspector or by code.
	/// </summary>
	public AudioSourceMapping() {
		
	}
}
