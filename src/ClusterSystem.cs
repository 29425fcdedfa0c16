using UnityEngine;
using System.Collections.Generic;

public class ClusterSystem
{
    public delegate Vector3 GetVectorOfElement<T>(T element);

    /// <summary>
    /// Returns groups of entities that are all within 2 * testRadius of each other, with subsets of
    /// a bigger group and repeats removed.
    /// </summary>
    public static List<Cluster> CalculateClustersForEntities(List<Entity> entities, float testRadius)
    {
        // Add all entities to a List of ClusterNodes
        List<ClusterNode> nodes = new List<ClusterNode>();
        foreach (Entity entity in entities)
        {
            // Null entities are skipped so the distance checks below cannot fail on them.
            if (entity == null)
            {
                Debug.LogError("One day I am going to kill these damn not vanishing entites! HANDLE IT, MAN!");
                continue;
            }
            ClusterNode node = new ClusterNode();
            node.Entity = entity;
            node.Relations = new List<ClusterNode>();
            nodes.Add(node);
        }

        // Calculate relations between the nodes
        // A node is related to every other node within twice the test radius, up to a maximum number of relations
        int maxNumCluster = 5;
        for (int i=0; i < nodes.Count; i++)
        {
            int foundCluster = 0;
            ClusterNode baseNode = nodes[i];
            for (int j=0; j < nodes.Count; j++)
            {
                ClusterNode nodeToTest = nodes[j];
                if (baseNode != nodeToTest)
                {
                    float distanceToTestNode = Vector3.Distance(baseNode.Entity.transform.position, nodeToTest.Entity.transform.position);
                    if (distanceToTestNode <= testRadius * 2)
                    {
                        baseNode.Relations.Add(nodeToTest);
                        foundCluster++;

                        // Because of this cap, A can list B while B does not list A.
                        if (foundCluster >= maxNumCluster)
                        {
                            break;
                        }
                    }
                }
            }
        }

        List<Cluster> clusters = new List<Cluster>();
        // Collect the clusters of every node
        foreach (ClusterNode node in nodes)
        {
            List<Cluster> foundClusters = FindClustersForNode(node);
            List<Cluster> betterFoundCluster = FilterClusters(foundClusters);
            // Add all these clusters to the complete list
            foreach (Cluster clusterToAdd in betterFoundCluster)
            {
                if (!ClusterInList(clusterToAdd, clusters))
                {
                    clusters.Add(clusterToAdd);
                }
            }
        }

        return clusters;
    }

    /// <summary>
    /// Builds every set of the node's neighbours in which each member lists all earlier members;
    /// the node itself is then added to each set. The number of sets can double with each
    /// neighbour.
    /// </summary>
    private static List<Cluster> FindClustersForNode(ClusterNode node)
    {
        List<Cluster> foundClusters = new List<Cluster>();

        // Start with an empty cluster, the node itself is added at the end
        Cluster newCluster = new Cluster();
        newCluster.Elements = new List<ClusterNode>();
        // The empty cluster fits every neighbour, so each neighbour also starts a cluster of its
        // own.
        foundClusters.Add(newCluster);

        // Create a list of unvisited nodes which should need to be considered
        List<ClusterNode> unvisitedNodes = new List<ClusterNode>();
        node.Relations.ForEach((ClusterNode x) => 
        {
            unvisitedNodes.Add(x);
        });

        while (unvisitedNodes.Count > 0)
        {
            // Get the first node on the unvisited nodes List
            ClusterNode testNode = unvisitedNodes[0];

            // Create a new List which afterwards contains all the clusters + the added node
            List<Cluster> tempResult = new List<Cluster>();
            // Iterates over the old list while adding to a copy, so the clusters made in this step
            // are not tested against the same node again.
            foundClusters.ForEach((Cluster x) =>
            {
                tempResult.Add(x);
            });

            // Go through all the found clusters and add the node at position 0 to all clusters if the test node features all nodes in the cluster
            foreach (Cluster foundCluster in foundClusters)
            {
                // Check if this cluster fits to this node
                bool allNodesFit = true;
                foreach (ClusterNode nodeToCheck in foundCluster.Elements)
                {
                    if (!testNode.Relations.Contains(nodeToCheck))
                    {
                        allNodesFit = false;
                        break;
                    }
                }

                if (allNodesFit)
                {
                    // Create a new cluster which contains all nodes from the found cluster plus the testNode
                    newCluster = new Cluster();
                    newCluster.Elements = new List<ClusterNode>();
                    foundCluster.Elements.ForEach((ClusterNode x) =>
                    {
                        newCluster.Elements.Add(x);
                    });
                    newCluster.Elements.Add(testNode);
                    tempResult.Add(newCluster);
                }
            }

            // Assign the found clusters to the new List with clusters
            foundClusters = tempResult;

            unvisitedNodes.Remove(testNode);
        }

        foreach (Cluster foundCluster in foundClusters)
        {
            // Added last so the neighbour checks above never need the node to list itself.
            foundCluster.Elements.Add(node);
        }

        return foundClusters;
    }

    /// <summary>
    /// Drops any cluster that is fully contained in a bigger one from the same list.
    /// </summary>
    private static List<Cluster> FilterClusters(List<Cluster> foundClusters)
    {
        List<Cluster> result = new List<Cluster>();
        foundClusters.ForEach((Cluster x) =>
        {
            result.Add(x);
        });

        foreach (Cluster clusterToAdd in foundClusters)
        {
            foreach (Cluster testCluster in foundClusters)
            {
                // Only compare against bigger clusters
                if (testCluster.Elements.Count > clusterToAdd.Elements.Count)
                {
                    // Check if all elements of clusterToAdd are in testCluster
                    bool allElementsInCluster = true;
                    foreach (ClusterNode nodeToAdd in clusterToAdd.Elements)
                    {
                        if (!testCluster.Elements.Contains(nodeToAdd))
                        {
                            allElementsInCluster = false;
                            break;
                        }
                    }

                    if (allElementsInCluster)
                    {
                        result.Remove(clusterToAdd);
                    }
                }
            }
        }

        return result;
    }

    private static bool ClusterInList(Cluster testCluster, List<Cluster> clusters)
    {
        foreach (Cluster cluster in clusters)
        {
            if (ClustersAreIdentical(testCluster, cluster))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares clusters as sets; the order of elements does not matter, which holds as long as a
    /// cluster has no duplicates.
    /// </summary>
    private static bool ClustersAreIdentical(Cluster testCluster, Cluster cluster)
    {
        if (testCluster.Elements.Count != cluster.Elements.Count)
        {
            return false;
        }

        foreach (ClusterNode node in testCluster.Elements)
        {
            if (!cluster.Elements.Contains(node))
            {
                return false;
            }
        }

        return true;
    }

    public static Vector3 CalculateCenterOfElements<T>(List<T> elements, GetVectorOfElement<T> getVectorDelegate)
    {
        Vector3 vectorsSum = Vector3.zero;
        elements.ForEach((T x) => 
        { 
            vectorsSum += getVectorDelegate(x); 
        });
        // An empty list divides by zero and returns a non-finite vector.
        return vectorsSum / elements.Count;
    }

    public static Vector3 CalculateCenterOfEnties(List<Entity> entities)
    {
        return CalculateCenterOfElements<Entity>(entities, (Entity x) => { return x.transform.position; });
    }
}
