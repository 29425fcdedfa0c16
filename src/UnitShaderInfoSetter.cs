/*
 * Writes team colour, highlight and alpha into every material of TargetRenderer. SetColorInfo is
 * the entry point: it stores the info and sets the colour properties. It then picks an opaque or
 * transparent blend setup from the alpha before writing the alpha itself.
 */
using UnityEngine;

public class UnitShaderInfoSetter : MonoBehaviour 
{
    public Renderer TargetRenderer;
    /// <summary>
    /// When false, highlight properties are never written and keep whatever values the materials
    /// already have.
    /// </summary>
    public bool ReactToHighlight = true;

#region shader hooks

    /// <summary>
    /// Renderer.materials gives this renderer its own material instances, so these changes do not
    /// reach other renderers sharing the asset; each access returns a new array.
    /// </summary>
    Material[] RendererMaterials { get { return TargetRenderer.materials; } }

    public void SetColorInfo(UnitColorInfo colorInfo)
    {
        CurrentColorInfo = colorInfo;
        SetColors(CurrentColorInfo.TeamColor, CurrentColorInfo.HighlightColor, CurrentColorInfo.HighlightIntensity);
        SetAlpha(CurrentColorInfo.Alpha);
    }

    void SetColors(Color teamColor, Color highlightColor, float highlightIntensity)
    {
        foreach (Material material in RendererMaterials)
        {
            material.SetColor("_TeamColor", teamColor);

            if (ReactToHighlight)
            {
                material.SetColor("_HighlightColor", highlightColor);
                material.SetFloat("_HighlightIntensity", highlightIntensity);
            }
        }
    }

    void SetAlpha(float newAlphaVal)
    {
        //set blend mode
        BlendMode newBlendMode = BlendMode.Opaque;
        // Any alpha below 1 counts as transparent, and 1 or more stays opaque. For example, 0.5
        // selects Transparent and render queue 3000.
        if (newAlphaVal < 1.0f)
        {
            newBlendMode = BlendMode.Transparent;
        }

        // The blend setup is rewritten on every call, even when the mode has not changed.
        SetupForBlendMode(newBlendMode);
        CurrentBlendMode = newBlendMode;

        foreach (Material material in RendererMaterials)
        {
            material.SetFloat("_AlphaOverwrite", newAlphaVal); 
        }
    }

    enum BlendMode
    {
        Opaque,
        Transparent
    }

    void SetupForBlendMode(BlendMode newBlendMode)
    {
        foreach (Material material in RendererMaterials)
        {
            switch (newBlendMode)
            {
                // Standard opaque setup: source weight One, destination Zero, depth writes on, and
                // the geometry queue 2000.
                case BlendMode.Opaque:
                    material.SetOverrideTag("RenderType", string.Empty);
                    material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                    material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                    material.SetInt("_ZWrite", 1);
                    material.renderQueue = 2000;
                    break;
                // Standard alpha blending: the source is scaled by its alpha and the destination
                // by one minus it, depth writes are off, and the transparent queue 3000 draws
                // these after opaque geometry.
                case BlendMode.Transparent:
                    material.SetOverrideTag("RenderType", "Transparent");
                    material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    material.SetInt("_ZWrite", 0);
                    material.renderQueue = 3000;
                    break;
                default:
                    break;
            }
        }
    }

    BlendMode CurrentBlendMode;

    UnitColorInfo CurrentColorInfo;
    #endregion
}
