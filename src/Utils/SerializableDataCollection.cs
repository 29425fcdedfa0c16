using System;

namespace Utils
{
    /// <summary>
    /// The serializable form of DataCollection that a component holds as a field
    /// (EntityModel.GenericData); all its behaviour is DataCollection's.
    /// </summary>
    [Serializable]
    public class SerializableDataCollection : DataCollection
    {
    }
}
