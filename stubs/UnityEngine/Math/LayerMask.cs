// Stand-in for the engine's LayerMask (outside library): a bit mask, and the layer name table (project
// settings are not shipped, so a name src asks for is given the next free layer from 8 on).

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] Names = NewTable();

        private int m_Mask;

        private static string[] NewTable()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (Names)
            {
                int index = System.Array.IndexOf(Names, layerName);
                if (index >= 0)
                {
                    return index;
                }
                // Unity returns -1 for a name its settings do not define; here such a name takes a
                // free layer, so -1 comes only once layers 8 to 31 are all taken.
                for (int i = 8; i < Names.Length; i++)
                {
                    if (Names[i] == null)
                    {
                        Names[i] = layerName;
                        return i;
                    }
                }
                return -1;
            }
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= Names.Length)
            {
                return string.Empty;
            }
            lock (Names)
            {
                return Names[layer] ?? string.Empty;
            }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.m_Mask = intVal;
            return mask;
        }
    }
}
