/*
 * Debug helper that clusters one player's entities and pauses the editor with Debug.Break. It then
 * draws lines between every pair of members in each cluster larger than ClusterSize, using one
 * random color per cluster.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClusterSystemTest : MonoBehaviour
{
    public PlayerSlot SlotToTest;
    public float TestRadius;
    public float ClusterSize;

    public void FindClustersForAllEntitiesOfPlayer()
    {
        List<Entity> playerEntities = Level.Instance.GetPlayerForSlot(SlotToTest).OwnedEntities;
        List<Cluster> clusters = ClusterSystem.CalculateClustersForEntities(playerEntities, TestRadius);
        Debug.Break();
        foreach (Cluster cluster in clusters)
        {
            // The comparison is strict, so a ClusterSize of 3 draws only clusters with 4 or more
            // entities.
            if (cluster.Elements.Count > ClusterSize)
            {
                Color clusterColor = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
                foreach (ClusterNode node in cluster.Elements)
                {
                    foreach (ClusterNode node2 in cluster.Elements)
                    {
                        if (node != node2)
                        {
                            Debug.DrawLine(node.Entity.transform.position, node2.Entity.transform.position, clusterColor);
                        }
                    }
                }
            }
        }
    }
}
