using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Test swarm that fills free target points one drone per interval, then recalls them one at a time
/// after the enemy is destroyed.
/// </summary>
public class dave_swarm_manager : MonoBehaviour
{
    [SerializeField] private GameObject explosionPrefab;
    [SerializeField] private GameObject dronePrefab;

    [SerializeField] private float timeBetweenSpawns;

    [SerializeField] private Transform[] tgtTransforms;
    [SerializeField] private Transform enemy;

    [SerializeField] private Transform swarmRoot;


    //spawn drones over time

    //move drone towards one of four target transforms

    private bool hasTarget = true;

    /// <summary>
    /// A target point and whether a drone already holds it, so two drones never share a point.
    /// </summary>
    class swarmPoint
    {
        public Transform trans;
        public bool taken;

        public swarmPoint(Transform t, bool a)
        {
            trans = t;
            taken = a;
        }

    }


    private List<swarmPoint> swarmPointManager = new List<swarmPoint>();
    private List<GameObject> drones = new List<GameObject>();
    


    /// <summary>
    /// Clears the point held by this drone; a drone heading home already targets the manager, so
    /// nothing matches.
    /// </summary>
    void FreeSwarmPoint(GameObject drone)
    {
        Transform tgt = drone.GetComponent<dave_swarm_drone_behaviour>().tgt;

        foreach (swarmPoint p in swarmPointManager)
        {
            if (p.trans == tgt)
            {
                p.taken = false;

                break;
            }
        }
    }


    IEnumerator Kill(GameObject me)
    {
        yield return new WaitForSeconds(1f);
        Destroy(me);
    }

    /// <summary>
    /// Reschedules itself by name after each spawn, so the loop runs until the coroutines are
    /// stopped or the object is destroyed.
    /// </summary>
    IEnumerator DroneProduction()
    {
        
        yield return new WaitForSeconds(timeBetweenSpawns);

        SpawnDrone();

        StartCoroutine("DroneProduction");

    }


    /// <summary>
    /// Slider values are clamped to 0.8-1.2, e.g. 2 gives a scale of 1.2.
    /// </summary>
    public void SetSwarmScale(float scale)
    {
        float scaleAmm = Mathf.Clamp(scale, .8f, 1.2f);
        swarmRoot.localScale = new Vector3(scaleAmm, scaleAmm, scaleAmm);
    }


    void SpawnDrone()
    {
        // When every point is taken, nothing spawns this tick.
        if (hasTarget)
        {
            //loop through the target positions, add a drone to one that isn't taken

            foreach (swarmPoint p in swarmPointManager)
            {
                if (!p.taken)
                {
                    p.taken = true;

                    GameObject drone = Instantiate(dronePrefab, transform.position, Quaternion.identity);

                    drone.GetComponent<dave_swarm_drone_behaviour>().theSwarm = this;
                    drone.GetComponent<dave_swarm_drone_behaviour>().tgt = p.trans;
                    drone.GetComponent<dave_swarm_drone_behaviour>().enemy = enemy;

                    drones.Add(drone);

                    break;
                }
            }
        }
        else
        {
            //retrieve one of the drones, ask them to go back to swarm mgr pos, detach from current tgt

            foreach (GameObject d in drones)
            {
                // Picks the first drone not already heading home, sends it to the manager and
                // frees its point.
                if (d.GetComponent<dave_swarm_drone_behaviour>().tgt != transform)
                {
                    d.GetComponent<dave_swarm_drone_behaviour>().tgt = transform;
                    d.GetComponent<dave_swarm_drone_behaviour>().goinghome = true;

                    FreeSwarmPoint(d);
                    break;
                }
            }
        }

    }

    public void DestroyEnemy()
    {
        //destroy the root object of the enemy; from now on drones are sent back home instead of spawned

        Transform enemyRoot = enemy.root;

        // Destroys the whole hierarchy the enemy belongs to, not only its transform.
        Destroy(enemyRoot.gameObject);

        hasTarget = false;
    }

    /// <summary>
    /// Throws if the drone is not in the list, since IndexOf then gives -1.
    /// </summary>
    public void DestrySpecificDrone(GameObject theDrone)
    {
        int theIndex = drones.IndexOf(theDrone);

        drones.Remove(drones[theIndex]);

        FreeSwarmPoint(theDrone);

        Destroy(theDrone);
    }

    public void DestroyRandomDrone()
    {
        //retrieve random drone from the list of drones we have currently created. delete em out of existance

        if (drones.Count > 0)
        {
            // The upper bound is exclusive for int Random.Range, so every index in the list is
            // valid.
            int index = Random.Range(0, drones.Count);

            GameObject d = drones[index];

            drones.Remove(drones[index]);

            FreeSwarmPoint(d);

            GameObject explode = Instantiate(explosionPrefab, d.transform.position, Quaternion.identity);
            // The explosion effect is removed after one second.
            StartCoroutine("Kill", explode);

            Destroy(d);
        }

    }


    void Start()
    {
        //set up a swarm point for each target transform, and add them to a list.

        foreach (Transform t in tgtTransforms)
        {
            swarmPoint s = new swarmPoint(t, false);
            swarmPointManager.Add(s);
        }
        

        //call drone spawner function on a loop

        StartCoroutine("DroneProduction");

    }



}
