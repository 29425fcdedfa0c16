/*
 * Groups cluster nodes and derives, on each read, a fresh entity list and the centre of their
 * transform positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cluster
{
	// simple List<ClusterNode> for this cluster.
	public List<ClusterNode> Elements;

	public Cluster(){
	}

	/// <summary>
	/// Elements must be assigned first; the constructor leaves it unset.
	/// </summary>
	public List<Entity> EntitiesInCluster {
		get{
			List<Entity> result = new List<Entity>();
			Elements.ForEach(x => result.Add(x.Entity));
			return result;
		}
	}

	public Vector3 Centre => ClusterSystem.CalculateCenterOfElements (Elements, x => x.Entity.transform.position);
}
