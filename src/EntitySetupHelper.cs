/*
 * Holds inspector-set references for one entity: skeleton and mesh objects, prefabs, a renderer,
 * per-player material lists, attack handlers and a turret flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class EntitySetupHelper : MonoBehaviour
{
	public string shortID;
	public GameObject skeleton;
	public GameObject SkeletalMesh;
	public GameObject wayPointPrefab;
	public GameObject turretPrefab;
	public Renderer meshRenderer;
	public List<Material> materialsForPlayer1;
	public List<Material> materialsForPlayer2;
	public List<AttackHandler> attackHandler = new List<AttackHandler>();
	public bool unitIsTurret = false;
	public GameObject unitToBeRepaired;
}
