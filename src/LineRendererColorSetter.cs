using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Sets the color of the LineRenderers.
/// </summary>
public class LineRendererColorSetter : MonoBehaviour
{

    /// <summary>
    /// The tint color applied to the line renderers.
    /// </summary>
    public Color Color;
    public CampaingMapUIHandler MapUIHandler;


    List<LineRenderer> LineRenderers;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        MapUIHandler.OnPathLinesChanged += HandlePathLinesChanged;
    }

    /// <summary>
    /// The list is kept by reference, so later changes to it by the map handler show up here on the
    /// next frame.
    /// </summary>
    private void HandlePathLinesChanged(List<LineRenderer> newPathLines)
    {
        LineRenderers = newPathLines;
    }

    void Update()
    {
        if (LineRenderers == null)
            return;

        foreach (var lineRenderer in LineRenderers)
        {
            // Accessing .material creates a per-renderer material instance, and the tint is set
            // again every frame so changes to Color show up at once.
            lineRenderer.material.SetColor("_TintColor", Color);
        }
    }

    private void OnDestroy()
    {
        if (MapUIHandler != null)
            MapUIHandler.OnPathLinesChanged -= HandlePathLinesChanged;
    }
}
