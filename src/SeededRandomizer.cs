using UnityEngine;
using System;

public class SeededRandomizer : MonoBehaviour
{
	public static SeededRandomizer Instance;
	static System.Random RandomInstance;

	private int _seed;
	
	public event Action<int> OnSeedSet = delegate(int newSeed) {};

	int Seed
	{
		get
		{
			return _seed; 
		}
		set
		{
			_seed = value;
			
			OnSeedSet (value);
		}
	}

	void Awake()
	{
		// The latest Awake wins. Unlike MessengerHub, earlier instances are not destroyed.
		Instance = this;
	}

	public void SetSeed(int newSeed)
	{
		Seed = newSeed;
		// A fresh System.Random with the same seed replays the same sequence, which keeps clients
		// and replays in step.
		RandomInstance = new System.Random(Seed);

		Debug.Log ("Setting seed : "+newSeed);
	}

	
	/// <summary>
	/// Returns a random round value for custom seeding.
	/// Make sure the other guy with a different time gets the same value!
	/// </summary>
	public int GetRandomizerSeed()
	{
		// Whole seconds since the Unix epoch in UTC, so two clients calling within the same second
		// get the same value.
		int secondsSinceBeginning = (int)DateTime.UtcNow.Subtract(new DateTime(1970,1,1)).TotalSeconds;
		return secondsSinceBeginning;
	}

	// Returns a random int from min (inclusive) to max (exclusive) using the seeded randomizer
	public int RandomInt (int min, int max)
	{
		// RandomInt throws until SetSeed has created the generator.
		return RandomInstance.Next (min, max);
	}
	
	//Returns a random float from min (inclusive) to max (exclusive), depending on precision 
	public float RandomFloat(float min, float max, float precision) {
		
		//A precision of 0 or less falls back to 1.
		
		float newPrecision = precision;
		if (precision <= 0){
			newPrecision = 1f;
			
		}
		// Draws whole steps of precision. min 0, max 1, precision 0.25 give steps 0..3, so the
		// values are 0, 0.25, 0.5 or 0.75. The casts truncate toward zero.
		int newMin = (int)(min / newPrecision);
		int newMax = (int)(max / newPrecision);
		
		
		int randomStep = RandomInt(newMin, newMax);
		
		return randomStep * newPrecision;
	}
}
