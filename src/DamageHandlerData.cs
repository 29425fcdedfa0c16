/*
 * Plain data passed into damage handlers. DealDamageConfig bundles what a hit needs, and each
 * factory method fills only the fields that one kind of handler reads, leaving the rest null or
 * default. The direct handler reads EntityHit, the area handler reads LocationHit, and the
 * penetrating-line dealer reads PenetraingLineConfig. DamageOriginInfo records which entity caused
 * an effect and where it stood.
 */
using UnityEngine;

public class DealDamageConfig
{
    public Entity EntityHit;
    public Vector3 LocationHit;
    /// <summary>
    /// Nullable, so that the absence of an override differs from an override at the origin.
    /// </summary>
    public Vector3? HitEffectOverridePos;
    public PenetraingLineConfiguration PenetraingLineConfig;
    public ArcConfiguration ArcConfig;

    public static DealDamageConfig GetSimpleConfig(Entity entity)
    {
        return new DealDamageConfig()
        {
            EntityHit = entity,
            LocationHit = entity.transform.position
        };
    }

    /// <summary>
    /// EntityHit stays null here, so a direct handler given this config only logs a warning.
    /// </summary>
    public static DealDamageConfig GetSimpleConfig(Vector3 position)
    {
        return new DealDamageConfig()
        {
            LocationHit = position
        };
    }

    public static DealDamageConfig GetSimpleConfig(Entity entityHit, Vector3 locationHit)
    {
        return new DealDamageConfig()
        {
            EntityHit = entityHit,
            LocationHit = locationHit
        };
    }

    /// <summary>
    /// Only the line settings are set; LocationHit stays at zero and EntityHit stays null.
    /// </summary>
    public static DealDamageConfig GetConfigForPenetratingLine(Vector3 start, Vector3 dir, float angle, float width, float length)
    {
        var penetratingLineConfig = new PenetraingLineConfiguration()
        {
            Start = start,
            Direction = dir,
            Angle = angle,
            Width = width,
            Length = length
        };
        return new DealDamageConfig() { PenetraingLineConfig = penetratingLineConfig };
    }

    public static DealDamageConfig GetConfigForArc(Vector2 originPos, Vector2 direction, float degrees, float length, float accuracy)
    {
        var arcConfig = new ArcConfiguration()
        {
            Origin = originPos,
            Direction = direction,
            Degrees = degrees,
            Length = length,
            Accuracy = accuracy
        };
        return new DealDamageConfig() { ArcConfig = arcConfig };
    }
    
    public class PenetraingLineConfiguration
    {
        public Vector3 Start;
        public Vector2 Direction;
        public float Angle;
        public float Width;
        public float Length;
    }

    public class ArcConfiguration
    {
        public Vector2 Origin;
        public Vector2 Direction;
        public float Degrees;
        public float Length;
        public float Accuracy;
    }
}

public struct DamageOriginInfo
{
    public Entity Entity;
    public Vector2 OriginPos;

    public static DamageOriginInfo GetFromOriginDef(OriginDefinition origin)
    {
        // With no origin entity, the default struct is returned, holding a null Entity and a zero
        // OriginPos.
        if (origin.OriginBehaviourEntity == null)
        {
            return new DamageOriginInfo();
        }
        return new DamageOriginInfo()
        {
            Entity = origin.OriginBehaviourEntity,
            OriginPos = origin.OriginBehaviourEntity.transform.position,
        };
    }
}
