/*
 * Resizes its own RectTransform along one chosen axis to the layout system's preferred size, never
 * going below MinSize. Unity's layout rebuild calls SetLayoutHorizontal and SetLayoutVertical.
 * Each call maps ControlledAxis to a RectTransform axis and acts only when that matches its own
 * axis, so at most one dimension changes and None changes nothing. ExecuteInEditMode makes this
 * also run in the editor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode()]
[RequireComponent(typeof(RectTransform))]
public class RectSizeFitter : UIBehaviour, ILayoutSelfController, ILayoutController
{
    public ControlledAxis ControlledAxis;

    public float MinSize;

    public RectSizeFitter() : base()
    { }

    #region ILayoutController Member

    public void SetLayoutHorizontal()
    {
        if (ControlledAxis == ControlledAxis.None)
        {
            return;
        }

        RectTransform.Axis layoutAxisForCalculation = GetRectTransAxisForControlledAxis(ControlledAxis);
        if (layoutAxisForCalculation == RectTransform.Axis.Horizontal)
        {
            UpdateSizeForAxis(RectTransform.Axis.Horizontal);
        }
    }

    public void SetLayoutVertical()
    {
        if (ControlledAxis == ControlledAxis.None)
        {
            return;
        }

        RectTransform.Axis layoutAxisForCalculation = GetRectTransAxisForControlledAxis(ControlledAxis);
        if (layoutAxisForCalculation == RectTransform.Axis.Vertical)
        {
            UpdateSizeForAxis(RectTransform.Axis.Vertical);
        }
    }
    
    #endregion

    private void UpdateSizeForAxis(RectTransform.Axis axis)
    {
        RectTransform rectTrans = transform as RectTransform;
        // The preferred size is raised to MinSize when it is smaller. For example, a preferred
        // size of 80 with MinSize 120 sets 120.
        float preferedSize = LayoutUtility.GetPreferredSize(rectTrans, (int) axis);
        float size = Mathf.Max(preferedSize, MinSize);
        rectTrans.SetSizeWithCurrentAnchors(axis, size);
    }

    private RectTransform.Axis GetRectTransAxisForControlledAxis(ControlledAxis controlledAxis)
    {
        int enumNumber = (int) controlledAxis;
        // ControlledAxis values must sit one above the matching Unity axis values. A
        // ControlledAxis whose integer is 2 maps to 1, which is RectTransform.Axis.Vertical.
        return (RectTransform.Axis) (enumNumber - 1);
    }
}
