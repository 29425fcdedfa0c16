/*
 * Graph node holding one entity and the nodes it is linked to.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClusterNode
{
    public Entity Entity;
    public List<ClusterNode> Relations;
}
