/// <summary>
/// Pool category of a pooled object (EntityPool) and of a destroyed projectile.
/// </summary>
public enum EntityTypes
{
    BULLET,
    Projectiles
}
