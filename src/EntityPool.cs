/*
 * Recycles bullet objects. AddEntity hands out a pooled instance with the prefab's name, or
 * instantiates a new one. Either way it subscribes the pool to the projectile's destroy event, so
 * AddEntityToContainer can deactivate the bullet and park it under the bullet container. Other
 * entity types are not pooled: AddEntity logs an error and returns null for them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EntityIdToPrefabMapping
{
    public string EntityId;
    public GameObject Prefab;
}
public class EntityPool : MonoBehaviour
{

    [SerializeField]
    private GameObject bulletContainer;

    public static EntityPool instance;

    private List<GameObject> bulletPool = new List<GameObject>();

    void Start()
    {
        // The first EntityPool to start becomes the shared instance; later ones leave it
        // unchanged.
        if (instance == null)
        {
            instance = this;
        }
    }

    public GameObject AddEntity(GameObject entityPrefab, EntityTypes type)
    {
        GameObject returnEntity = null;
        if (type == EntityTypes.BULLET)
        {
            // grab bullet
            ProjectileBase pBase = null;

            // check existing object pool
            returnEntity = entityInContainer(entityPrefab, bulletPool);
            if (returnEntity != null)
            {
                // Taken out of the pool before use so a later request cannot hand out the same
                // object, then re-activated, unparented, and its projectile and collider
                // re-enabled.
                bulletPool.Remove(returnEntity);
                pBase = returnEntity.GetComponent<ProjectileBase>();
                pBase.OnDestroyProjectile += AddEntityToContainer;
                returnEntity.SetActive(true);
                returnEntity.transform.parent = null;
                pBase.enabled = true;
                returnEntity.GetComponent<Collider>().enabled = true;

                return returnEntity;
            }
            else
            {
                // add at back
                returnEntity = Object.Instantiate(entityPrefab);
                // The clone keeps the prefab's name because pooled objects are matched by name.
                returnEntity.name = entityPrefab.name;
                pBase = returnEntity.GetComponent<ProjectileBase>();
                if (pBase != null)
                {
                    pBase.OnDestroyProjectile += AddEntityToContainer;
                }
                else
                    Debug.Log("THIS BULLET HAS NO FRIGGEN PROJECTILE BASE: " + entityPrefab.name);
                return returnEntity;
            }
        }
        Debug.LogError("POOLING ERROR: COULDNT FIND ENTITY");

        return returnEntity;
    }

    public void AddEntityToContainer(ProjectileBase projectile, GameObject entity, EntityTypes type)
    {
        entity.gameObject.SetActive(false);
        if (type == EntityTypes.BULLET)
        {
            entity.transform.parent = bulletContainer.transform;
            transform.localPosition = Vector3.zero;
            bulletPool.Add(entity);
            // Pairs with the subscription made on each hand-out, so one destroy returns the bullet
            // to the pool once.
            entity.GetComponent<ProjectileBase>().OnDestroyProjectile -= AddEntityToContainer;
        }
    }

    /// <summary>
    /// Finds a pooled object by name. A destroyed entry compares equal to null; it is removed and
    /// the search ends at once with null, so the list is not changed again during the loop and the
    /// caller instantiates a new bullet.
    /// </summary>
    private GameObject entityInContainer(GameObject entityPrefab, List<GameObject> container)
    {
        foreach (GameObject e in container)
        {
            if (e == null)
            {
                container.Remove(e);
                return null;
            }
            if (e.name == entityPrefab.name)
            {
                return e;
            }
        }
        return null;
    }
}
