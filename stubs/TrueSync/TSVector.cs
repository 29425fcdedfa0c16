// Stand-in for TrueSync (outside library): the fixed-point vectors TSVector and TSVector2.
namespace TrueSync
{
    /// <summary>
    /// Only fields and a constructor here; TrueSync's TSVector also has arithmetic and helpers.
    /// </summary>
    public struct TSVector
    {
        public FP x;
        public FP y;
        public FP z;

        public TSVector(FP x, FP y, FP z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct TSVector2
    {
        public FP x;
        public FP y;

        public TSVector2(FP x, FP y)
        {
            this.x = x;
            this.y = y;
        }

        public static TSVector2 operator *(TSVector2 v, FP scale)
        {
            return new TSVector2(v.x * scale, v.y * scale);
        }
    }
}
