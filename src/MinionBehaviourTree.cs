/*
 * MonoBehaviour whose Start and Update are both empty.
 */
using UnityEngine;

public class MinionBehaviourTree : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
