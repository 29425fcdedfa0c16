// Stand-in for the game engine's UnityEngine.Rendering (outside library): the blend factors src names.
namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}
