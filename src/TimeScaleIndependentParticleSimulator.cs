using UnityEngine;

/// <summary>
/// Simulates particles even if time is slowed down.
/// </summary>
public class TimeScaleIndependentParticleSimulator : MonoBehaviour {

	ParticleSystem _particleSystem;

	ParticleSystem ParticleSystem{
		get{
			if (_particleSystem == null) {
				_particleSystem = GetComponent<ParticleSystem> ();
			}

			return _particleSystem;
		}
	}

	void Update () {
		// Advances by unscaled time with restart false, so particles keep real speed under slow
		// motion or pause.
		ParticleSystem.Simulate (Time.unscaledDeltaTime, true, false);
	}
}
