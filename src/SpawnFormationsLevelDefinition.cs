/*
 * Holds the spawn position formations for a level, reached through a static instance that is set
 * in Awake. It also defines a plain x/y pair that converts to Vector2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

[Serializable]
public class SpawnFormations
{
	public List<Vector2> Positions;
}

public class SpawnFormationsLevelDefinition : MonoBehaviour
{
	public List<SpawnFormations> SpawnFormations;

	public static SpawnFormationsLevelDefinition instance;

	public void Awake()
	{
		instance = this;
	}

	public static SpawnFormations GetFormationsForUnitCount(int unitCount)
	{
		// Zero or negative counts fall back to the first formation. Otherwise the result is the
		// first formation with exactly unitCount positions, or null if none matches.
		if(unitCount <= 0)
		{
			return instance.SpawnFormations[0];
		}

		return instance.SpawnFormations.Find(x => x.Positions.Count == unitCount);
	}
}

public class SpawnVector
{
	public float x;
	public float y;

	public Vector2 GetVector2()
	{
		return new Vector2(x, y);
	}
}
