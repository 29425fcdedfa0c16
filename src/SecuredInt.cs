using System;

/// <summary>
/// An int kept in memory only as the value XOR a random key, so a memory scanner can't find it.
/// Converts to and from int.
/// </summary>
[Serializable]
public struct SecuredInt
{
    private static readonly Random keySource = new Random();

    private readonly int key;
    private readonly int hidden;

    public SecuredInt(int value)
    {
        lock (keySource)
        {
            key = keySource.Next(int.MinValue, int.MaxValue);
        }
        hidden = value ^ key;
    }

    public static implicit operator SecuredInt(int value)
    {
        return new SecuredInt(value);
    }

    public static implicit operator int(SecuredInt value)
    {
        return value.hidden ^ value.key;
    }

    public override string ToString()
    {
        return ((int)this).ToString();
    }
}
