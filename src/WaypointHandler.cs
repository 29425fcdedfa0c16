using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's waypoint graph: its edges are WaypointRelations, each a directed link with its
/// stored distance. Finds the waypoint nearest a position and the shortest path between two
/// waypoints.
/// </summary>
public class WaypointHandler : MonoBehaviour
{
    public static WaypointHandler Instance { get; private set; }

    public List<WaypointRelation> WaypointRelations = new List<WaypointRelation>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// The nearest of the waypoints the relations link; null when there are none.
    /// </summary>
    public Waypoint FindClosestWaypoint(Vector3 position)
    {
        List<Waypoint> waypoints = new List<Waypoint>();
        foreach (WaypointRelation relation in WaypointRelations)
        {
            if (!waypoints.Contains(relation.StartingWaypoint))
            {
                waypoints.Add(relation.StartingWaypoint);
            }
            if (!waypoints.Contains(relation.TargetWaypoint))
            {
                waypoints.Add(relation.TargetWaypoint);
            }
        }
        return FindClosestInitialWaypoint(position, waypoints);
    }

    /// <summary>
    /// The candidate nearest the position; null for an empty list.
    /// </summary>
    public Waypoint FindClosestInitialWaypoint(Vector3 position, List<Waypoint> candidates)
    {
        Waypoint closest = null;
        float closestSqrDistance = float.MaxValue;
        foreach (Waypoint waypoint in candidates)
        {
            if (waypoint == null)
            {
                continue;
            }
            float sqrDistance = (waypoint.transform.position - position).sqrMagnitude;
            if (sqrDistance < closestSqrDistance)
            {
                closestSqrDistance = sqrDistance;
                closest = waypoint;
            }
        }
        return closest;
    }

    /// <summary>
    /// Dijkstra over the relations. The path holds both ends, start first; it is empty when the
    /// target cannot be reached.
    /// </summary>
    public List<Waypoint> FindShortesPathBetweenWaypoints(Waypoint start, Waypoint target)
    {
        Dictionary<Waypoint, float> distances = new Dictionary<Waypoint, float>();
        Dictionary<Waypoint, Waypoint> previous = new Dictionary<Waypoint, Waypoint>();
        HashSet<Waypoint> done = new HashSet<Waypoint>();
        distances[start] = 0f;

        while (true)
        {
            Waypoint current = null;
            foreach (KeyValuePair<Waypoint, float> entry in distances)
            {
                if (!done.Contains(entry.Key) && (current == null || entry.Value < distances[current]))
                {
                    current = entry.Key;
                }
            }
            if (current == null || current == target)
            {
                break;
            }
            done.Add(current);

            foreach (WaypointRelation relation in WaypointRelations)
            {
                if (relation.StartingWaypoint != current || done.Contains(relation.TargetWaypoint))
                {
                    continue;
                }
                float distance = distances[current] + relation.Distance;
                float known;
                if (!distances.TryGetValue(relation.TargetWaypoint, out known) || distance < known)
                {
                    distances[relation.TargetWaypoint] = distance;
                    previous[relation.TargetWaypoint] = current;
                }
            }
        }

        List<Waypoint> path = new List<Waypoint>();
        if (!distances.ContainsKey(target))
        {
            return path;
        }
        for (Waypoint step = target; step != start; step = previous[step])
        {
            path.Insert(0, step);
        }
        path.Insert(0, start);
        return path;
    }
}
