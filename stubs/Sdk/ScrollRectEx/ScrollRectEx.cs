// Stand-in for ScrollRectEx, an outside UI extension: a ScrollRect that passes drags on to its parents.
// Nothing renders here, so it is the plain ScrollRect.
public class ScrollRectEx : UnityEngine.UI.ScrollRect
{
}
