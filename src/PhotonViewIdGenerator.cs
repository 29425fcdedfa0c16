/*
 * Hands out unique integer ids from a configured range and tracks them in a shared static list.
 * Setup must run first to set the range and create the list. Each id is released when its entity's
 * model fires OnRemove, which removes the entity's photonView viewID from the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhotonViewIdGenerator {
	private static int MinId;
	private static int MaxId;

	private static List<int> AssignedIds;


	public PhotonViewIdGenerator() {
	}

	public static void Setup(int min, int max) {
		MinId = min;
		MaxId = max;

		AssignedIds = new List<int>();
	}

	public static int GenerateIdForEntity(Entity entity, bool useSeededRandomizer) {
		int id = GetId(useSeededRandomizer);
		entity.Model.OnRemove += FreeId;

		Debug.Log("PhotonViewIdGenerator: created id for entity of value: " + id);
		return id;
	}

	public static void RegisterIdToEntity(Entity entity, int id) {
		// Ids chosen elsewhere are recorded as taken so that GetId will not hand them out.
		AssignedIds.Add(id);
		entity.Model.OnRemove += FreeId;

		Debug.Log("PhotonViewIdGenerator: assigned id to entity of value: " + id);
	}

	static int GetId(bool useSeededRandom) {
		int id = -1;

		// The value -1 marks "not yet chosen", so the loop keeps drawing until it finds an unused
		// id. MaxId is exclusive for both randomizers, and the loop never ends if every id in the
		// range is taken.
		while(AssignedIds.Contains (id) || id == -1) {
			if(useSeededRandom) {
				id = SeededRandomizer.Instance.RandomInt (MinId, MaxId);
			} else {
				id = Random.Range (MinId, MaxId);
			}
		}

		AssignedIds.Add(id);
		return id;
	}

	static void FreeId(Entity entity) {
		AssignedIds.Remove(entity.photonView.viewID);
	}
}
