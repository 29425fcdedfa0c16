/*
 * Moves the drone toward tgt at speed units per second while it faces enemy. When going home and
 * within 0.01 of its target, it asks the swarm manager to destroy it, which also frees its swarm
 * point.
 */
using UnityEngine;

public class dave_swarm_drone_behaviour : MonoBehaviour
{
    public float speed;
    public Transform tgt;

    public Transform enemy;

    public bool goinghome = false;

    public dave_swarm_manager theSwarm;

    private void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, tgt.transform.position, speed * Time.deltaTime);

        transform.LookAt(enemy);

        if (goinghome)
        {
            if (Vector3.Distance(tgt.position, transform.position) < .01f)
            {
                theSwarm.DestrySpecificDrone(this.gameObject);
            }
        }
    }

}
