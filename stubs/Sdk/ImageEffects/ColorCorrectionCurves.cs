// Stand-in for the Standard Assets image effect ColorCorrectionCurves (outside library): a plain component, no rendering.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionCurves : MonoBehaviour
    {
    }
}
