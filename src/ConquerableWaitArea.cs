/*
 * Component that holds one Entity reference in its public ConeruableEntity field.
 */
using UnityEngine;

public class ConquerableWaitArea : MonoBehaviour
{
    public Entity ConeruableEntity;    
}
