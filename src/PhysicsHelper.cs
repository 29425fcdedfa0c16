using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Collection of helpful methods concerning physics of unity.
/// </summary>
public static class PhysicsHelper
{
    #region GetEntitiesForPlayer

    /// <summary>
    /// Collects all entities a ray hits. Which ray is dependent on the given values.
    /// </summary>
    /// <param name="start">The from which the ray looks for entities in world space</param>
    /// <param name="direction">Direction of the ray in world space</param>
    /// <param name="angle"></param>
    /// <param name="width">How wide the ray is looking for entities</param>
    /// <param name="length">Length of the ray</param>
    /// <returns>List of all entities along the specified ray</returns>
    public static List<Entity> GetEntitiesForPlayerAlongRay(Vector2 start, Vector2 direction, float angle, float width, float length)
    {
        var hits = ShootBoxCast2D(start, direction, angle, width, length);
        return GetEnemyEntitiesFromHits(hits);
    }

    public static List<Entity> GetEntitiesInArc(Vector2 origin, Vector2 direction, float angle, float length, float accuracy)
    {
        var hits = ArcCast2D(origin, direction, angle, length, accuracy);
        return GetEnemyEntitiesFromColl(hits);
    }

    public static List<Entity> GetEntitiesForPlayerInCircularArea(Vector3 posInWorldSpace, float radius)
    {
        var hits = CircleCast2D(posInWorldSpace, radius);
        return GetEnemyEntitiesFromHits(hits);
    }

    private static List<Entity> GetEnemyEntitiesFromHits(List<RaycastHitWrapper> hits)
    {
        // Box and circle casts fill RayHit2D, so the GameObject is read through its collider.
        var entities = GetComponentFromHits<Entity>(hits, hit => hit.RayHit2D.collider.gameObject);
        return entities;
    }

    private static List<Entity> GetEnemyEntitiesFromColl(List<RaycastHitWrapper> hits)
    {
        // The arc cast gives colliders rather than ray hits, so the GameObject is read from
        // CollHit2D.
        var entities = GetComponentFromHits<Entity>(hits, hit => hit.CollHit2D.gameObject);
        return entities;
    }

    #endregion

    /// <summary>
    /// First raycast with the ray parameter combined with length specified ahead is made.
    /// Then the first collision point is determined where the gameobject specified as object is collided.
    /// </summary>
    /// <param name="ray">Ray which is casted</param>
    /// <param name="targetObject">Gameobject where the collision point should be taken from</param>
    /// <returns>First collision point along the ray where gameobject is collided. Null if gameobject is not touched when ray returns.</returns>
    public static Vector3? GetCollisionPointWithGO(RayWrapper ray, GameObject targetObject, PhysicsType physicsType)
    {
        Func<RaycastHitWrapper, GameObject> getCollGoFromHitWrapper = null;
        // Any type other than Physics2D or Physics3D leaves the delegate null.
        switch (physicsType)
        {
            case PhysicsType.Physics2D:
                getCollGoFromHitWrapper = hitWrapper => hitWrapper.RayHit2D.collider.gameObject;
                break;
            case PhysicsType.Physics3D:
                getCollGoFromHitWrapper = hitWrapper => hitWrapper.RayHit3D.collider.gameObject;
                break;
        }
        Func<GameObject, GameObject, bool> compareGoDel = (go1, go2) => go1 == go2;
        return GetCollisionPointOfObjectWithMark(ray, targetObject, getCollGoFromHitWrapper, compareGoDel, physicsType);
    }

    /// <summary>
    /// First raycast with the ray parameter combined with length specified ahead is made.
    /// Then the first collision point is determined where a GameObject with the specified tag is collided.
    /// </summary>
    /// <param name="ray">Ray describes to raycast</param>
    /// <param name="tagName">Name of the tag which should be collided</param>
    /// <returns></returns>
    public static Vector3? GetCollisionPointOfObjectWithTag(RayWrapper ray, string tagName, PhysicsType physicsType)
    {
        Func<RaycastHitWrapper, string> getTagFromHitWrapper = null;
        switch (physicsType)
        {
            case PhysicsType.Physics2D:
                getTagFromHitWrapper = hitWrapper => hitWrapper.RayHit2D.collider.tag;
                break;
            case PhysicsType.Physics3D:
                getTagFromHitWrapper = hitWrapper => hitWrapper.RayHit3D.collider.tag;
                break;
        }
        Func<string, string, bool> compareTagsDel = (tag1, tag2) => tag1 == tag2;
        return GetCollisionPointOfObjectWithMark(ray, tagName, getTagFromHitWrapper, compareTagsDel, physicsType);
    }

    /// <summary>
    /// Returns the point of the first hit, in the order the cast returns them, whose mark matches
    /// targetMark; null if none match.
    /// </summary>
    public static Vector3? GetCollisionPointOfObjectWithMark<T>(RayWrapper ray, T targetMark, Func<RaycastHitWrapper, T> getObjectMarkDelegate, Func<T, T, bool> compareDelegate, PhysicsType physicsType)
    {
        List<RaycastHitWrapper> hitsFromRay = new List<RaycastHitWrapper>();
        Func<RaycastHitWrapper, Vector3> getPointDel = null;
        switch (physicsType)
        {
            case PhysicsType.Physics2D:
                hitsFromRay = ShootRaycast2D(ray.Ray2D, ray.Length);
                getPointDel = hitWrapper => hitWrapper.RayHit2D.point;
                break;
            case PhysicsType.Physics3D:
                hitsFromRay = ShootRaycast3D(ray.Ray3D);
                getPointDel = hitWrapper => hitWrapper.RayHit3D.point;
                break;
        }

        foreach (var hit in hitsFromRay)
        {
            T markInRaycast = getObjectMarkDelegate(hit);
			if (compareDelegate(markInRaycast, targetMark))
			{
                return getPointDel(hit);
			}
        }
        return null;
    }

    /// <summary>
    /// Point tests store the collider in CollHit2D or CollHit3D, which is why objects are read from
    /// those fields.
    /// </summary>
    public static List<GameObject> GetObjectsHit(Vector3 point, PhysicsType physicsType)
    {
        var hits = new List<RaycastHitWrapper>();
        switch (physicsType)
        {
            case PhysicsType.Physics2D:
                hits = TestPoint2D(point);
                break;
            case PhysicsType.Physics3D:
                hits = TestPoint3D(point);
                break;
        }
        return GetObjectsHitFromHits(hits, physicsType);
    }

    /// <summary>
    /// Ray casts fill RayHit2D or RayHit3D and leave CollHit2D and CollHit3D unset, so objects here
    /// are read from the colliders of the ray hits.
    /// </summary>
    public static List<GameObject> GetObjectsHit(RayWrapper ray, PhysicsType physicsType)
    {
        var hits = new List<RaycastHitWrapper>();
        switch (physicsType)
        {
            case PhysicsType.Physics2D:
                hits = ShootRaycast2D(ray.Ray2D, ray.Length);
                break;
            case PhysicsType.Physics3D:
                hits = ShootRaycast3D(ray.Ray3D);
                break;
        }
        return GetObjectsHitFromHits(hits, physicsType);
    }

    private static List<GameObject> GetObjectsHitFromHits(List<RaycastHitWrapper> hits, PhysicsType physicsType)
    {
        List<GameObject> gameObjects = new List<GameObject>();
        Func<RaycastHitWrapper, GameObject> getGoFromHitDel = null;
        switch (physicsType)
        {
            case PhysicsType.Physics2D:
                getGoFromHitDel = hitWrapper => hitWrapper.CollHit2D != null ? hitWrapper.CollHit2D.gameObject : hitWrapper.RayHit2D.collider.gameObject;
                break;
            case PhysicsType.Physics3D:
                getGoFromHitDel = hitWrapper => hitWrapper.CollHit3D != null ? hitWrapper.CollHit3D.gameObject : hitWrapper.RayHit3D.collider.gameObject;
                break;
        }
        foreach (var hit in hits)
        {
			gameObjects.Add(getGoFromHitDel(hit));
        }
        return gameObjects;
    }

    #region RaycastLayers

    /// <summary>
    /// Raycasts a collider by start and end values and collects the names of all layers it hits.
    /// </summary>
    /// <param name="start">Start of the raycast in world space</param>
    /// <param name="end">End of the raycast in world space</param>
    /// <returns>Names of the layers of all colliders the raycast hits</returns>
    public static List<string> RaycastLayersHitByName(Vector3 start, Vector3 end, PhysicsType physicsType)
    {
        List<string> layerNames = new List<string>();
        var layerIndecies = RaycastLayersHitByIndex(start, end, physicsType);
        foreach (var index in layerIndecies)
        {
            layerNames.Add(LayerMask.LayerToName(index));
        }
        return layerNames;
    }

    /// <summary>
    /// Raycasts a collider by start and end values and collects the indices of all layers it hits.
    /// </summary>
    /// <param name="start">Start of the raycast in world space</param>
    /// <param name="end">End of the raycast in world space</param>
    /// <returns>Indices of the layers of all colliders the raycast hits</returns>
    public static List<int> RaycastLayersHitByIndex(Vector3 start, Vector3 end, PhysicsType physicsType)
    {
        List<int> layerIndecies = new List<int>();
        List<RaycastHitWrapper> hits = new List<RaycastHitWrapper>();
        Func<RaycastHitWrapper, int> getLayerFromWrappedData = null;
        switch (physicsType)
        {
            case PhysicsType.Physics2D:
                hits = ShootRaycast2D(start, end);
                getLayerFromWrappedData = hitWrapper => hitWrapper.RayHit2D.collider.gameObject.layer;
                break;
            case PhysicsType.Physics3D:
                hits = ShootRaycast3D(start, end);
                getLayerFromWrappedData = hitWrapper => hitWrapper.RayHit3D.collider.gameObject.layer;
                break;
        }

        // Each layer is added only once, in the order it is first hit.
        foreach (var hit in hits)
        {
            var layer = getLayerFromWrappedData(hit);
			if (!layerIndecies.Contains (layer)) 
			{
				layerIndecies.Add (layer);
			}
        }
        return layerIndecies;
    }

    /// <summary>
    /// Raycasts a collider by start and end values and determines if the does hit a collider with the specified layer.
    /// </summary>
    /// <param name="start">Start for the cast in world space</param>
    /// <param name="end">End for the cast in world space</param>
    /// <param name="layerIndex">Index of the layer which should be hit</param>
    /// <param name="physicsType">The physics type with which the raycast has to be make</param>
    /// <returns></returns>
    public static bool RaycastHitsColliderWithLayer(Vector3 start, Vector3 end, int layerIndex, PhysicsType physicsType)
    {
        var colliderLayers = RaycastLayersHitByIndex(start, end, physicsType);
        return colliderLayers.Contains(layerIndex);
    }

    /// <summary>
    /// Raycasts a collider by start and end values and determines if the does hit a collider with the specified layer.
    /// </summary>
    /// <param name="start">Start for the cast in world space</param>
    /// <param name="end">End for the cast in world space</param>
    /// <param name="layername">Name of the layer which should be checked</param>
    /// <param name="physicsType">The physics type with which the raycast has to be make</param>
    /// <returns></returns>
    public static bool RaycastHitsColliderWithLayerName(Vector3 start, Vector3 end, string layername, PhysicsType physicsType)
    {
        // An unknown layer name gives -1, and no hit ever has layer -1, so the result is then
        // false.
        int layerIndex = LayerMask.NameToLayer(layername);
        return RaycastHitsColliderWithLayer(start, end, layerIndex, physicsType);
    }

    #endregion


    #region Physics2DCalls

    private static List<RaycastHitWrapper> ShootRaycast2D(Vector3 start, Vector3 end)
    {
        // The ray's length is the distance from start to end, so only colliders between the two
        // points are hit.
        var dir = (Vector2)(end - start);
        return ShootRaycast2D(new Ray2D(start, dir), dir.magnitude);
    }

    private static List<RaycastHitWrapper> ShootRaycast2D(Vector3 start, Vector3 directionNormalized, float length)
    {
        var ray = new Ray2D(start, directionNormalized);
        return ShootRaycast2D(ray, length);
    }

    private static List<RaycastHitWrapper> ShootRaycast2D(Ray2D ray, float length)
    {
        var hits = Physics2D.RaycastAll(ray.origin, ray.direction, length);
        return WrapResult(hits);
    }

    private static List<RaycastHitWrapper> ShootBoxCast2D(Vector2 start, Vector2 direction, float angle, float width, float length)
    {
        // The box is width across and a fixed 1 unit deep, and it is swept length units along
        // direction.
        var boxCast = Physics2D.BoxCastAll(start, new Vector2(width, 1), angle, direction, length);
        return WrapResult(boxCast);
    }

    private static List<RaycastHitWrapper> CircleCast2D(Vector2 point, float radius)
    {
        // With no distance given, this finds the colliders that overlap the circle where it
        // starts.
        var cirlceCast = Physics2D.CircleCastAll(point, radius, Vector3.forward);
        return WrapResult(cirlceCast);
    }

    private static List<RaycastHitWrapper> ArcCast2D(Vector2 origin, Vector2 direction, float angle, float length, float accuracy)
    {
        // directionRayMax is direction turned by angle about -z, which is the outer edge of the
        // arc.
        var directionRayMax = (Vector2)(Quaternion.AngleAxis(-angle, new Vector3(0, 0, -1)) * direction);
        // The casting area is sliced into boxes of height accuracy along direction; a length of 10
        // with accuracy 0.5 gives 20 slices, and the loop casts all 20 of
        // them.
        var nOfBoxes = (int)(length / accuracy);
        float boxHeight = accuracy;

        var allHits = new List<Collider2D>();
        // accuracy must be greater than zero, since length / accuracy sets the number of slices.
        for (int i = 0; i < nOfBoxes; i++)
        {
            // The distance of each slice's centre from origin is half a step in: for accuracy 0.5
            // it runs 0.25, 0.75, 1.25 and so on.
            float currentIterDir = (i + 0.5f) * accuracy;

            Vector2 closestRayPoint = direction.normalized * currentIterDir;

            // lengthFromZeroP is the distance along the edge ray whose point lies straight across
            // from closestRayPoint; for |p| = 2 and a 30 degree angle it is 4 / (2 * cos 30) ≈
            // 2.31.
            float lengthFromZeroP = closestRayPoint.magnitude * closestRayPoint.magnitude / Vector3.Dot(directionRayMax.normalized, closestRayPoint);

            var dirRayMaxPoint = lengthFromZeroP * directionRayMax.normalized;
            var difference = dirRayMaxPoint - closestRayPoint;
            // The gap from the centre line to the edge is doubled so the box covers both sides;
            // for |p| = 2 at 30 degrees it is 2 * 2 * tan 30 ≈ 2.31, so the width grows with
            // distance.
            var boxWidth = difference.magnitude * 2;

            var centerBoxOffset = origin + closestRayPoint;

            var overlapSize = new Vector2(boxWidth, boxHeight);

            // Every slice is turned so that its height runs along direction and its width
            // across it.
            var boxCollHits = Physics2D.OverlapBoxAll(centerBoxOffset, overlapSize, Mathf.Atan2(-direction.x, direction.y) * Mathf.Rad2Deg);
            foreach (var boxCollHit in boxCollHits)
            {
                // A collider covered by several slices is added once, so each collider shows up
                // only once in the result.
                if (!allHits.Contains(boxCollHit))
                {
                    allHits.Add(boxCollHit);
                }
            }
        }
        return WrapResult(allHits.ToArray());
    }

    private static List<RaycastHitWrapper> TestPoint2D(Vector3 point)
    {
        var hitTest = Physics2D.OverlapPointAll(point);
        return WrapResult(hitTest);
    }

    #endregion


    #region Physics3DCalls

    private static List<RaycastHitWrapper> ShootRaycast3D(Vector3 start, Vector3 end)
    {
        var dir = end - start;
        return WrapResult(Physics.RaycastAll(start, dir, dir.magnitude));
    }

    private static List<RaycastHitWrapper> ShootRaycast3D(Ray ray)
    {
        // A 3D ray always reaches 1000 units, so a RayWrapper's Length has no effect on its
        // reach.
        var hits = Physics.RaycastAll(ray.origin, ray.direction, 1000f);
        return WrapResult(hits);
    }

    private static List<RaycastHitWrapper> TestPoint3D(Vector3 point)
    {
        // A point is tested with a sphere of radius 0.1, so colliders up to 0.1 away count as hit.
        var hitTest = Physics.OverlapSphere(point, 0.1f);
        return WrapResult(hitTest);
    }

    #endregion


    #region GettingWrappedData

    private static List<RaycastHitWrapper> WrapResult(Collider2D[] hits)
    {
        return CreateListOfWrappedData(hits, hit => new RaycastHitWrapper() { CollHit2D = hit });
    }

    private static List<RaycastHitWrapper> WrapResult(Collider[] hits)
    {
        return CreateListOfWrappedData(hits, hit => new RaycastHitWrapper() { CollHit3D = hit });
    }

    private static List<RaycastHitWrapper> WrapResult(RaycastHit2D[] hits)
    {
        return CreateListOfWrappedData(hits, hit => new RaycastHitWrapper() { RayHit2D = hit });
    }

    private static List<RaycastHitWrapper> WrapResult(RaycastHit[] hits)
    {
        return CreateListOfWrappedData(hits, hit => new RaycastHitWrapper() { RayHit3D = hit });
    }

    private static List<RaycastHitWrapper> CreateListOfWrappedData<T>(T[] elements, Func<T, RaycastHitWrapper> wrapDataDelegate)
    {
        var dataList = new List<RaycastHitWrapper>();
        foreach (var element in elements)
        {
            dataList.Add(wrapDataDelegate(element));
        }
        return dataList;
    }

    private static List<T> GetComponentFromHits<T>(List<RaycastHitWrapper> wrappedHits, Func<RaycastHitWrapper, GameObject> getGOFomHitDel) where T : Component
    {
        var entitiesList = new List<T>();
        foreach (var hit in wrappedHits)
        {
            var gameObject = getGOFomHitDel(hit);
            // Hit objects without a T component are skipped, so the list can be shorter than the
            // hits.
            var entity = gameObject.GetComponent<T>();
            if (entity != null)
            {
                entitiesList.Add(entity);
            }
        }
        return entitiesList;
    }

    #endregion


    #region WrapperClasses

    public enum PhysicsType
    {
        Physics2D,
        Physics3D,
    }

    public enum WrapType
    {
        RayHit2D,
        RayHit3D,
        CollHit2D,
        CollHit3D
    }

    /// <summary>
    /// Only the field that matches the constructor used is set; the other ray is left at its
    /// default.
    /// </summary>
    public struct RayWrapper
    {
        public Ray2D Ray2D;
        public Ray Ray3D;
        public float Length;

        public RayWrapper(Ray ray, float length)
        {
            Ray3D = ray;
            Ray2D = new Ray2D();
            Length = length;
        }

        public RayWrapper(Ray2D ray, float length)
        {
            Ray3D = new Ray();
            Ray2D = ray;
            Length = length;
        }
    }

    /// <summary>
    /// Each instance fills just one of its four fields, depending on which WrapResult built it.
    /// </summary>
    public struct RaycastHitWrapper
    {
        public RaycastHit2D RayHit2D;
        public Collider2D CollHit2D;

        public RaycastHit RayHit3D;
        public Collider CollHit3D;
    }

    #endregion
}
