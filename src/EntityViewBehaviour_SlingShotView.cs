/*
 * Draws a curved aiming line from the entity toward a sling-shot target that is stored in the
 * model's generic data. A LineRenderer is added when HasSlingShotTarget turns true and destroyed
 * when it turns false. Each change of SlingShotTargetPosition resamples the line, so
 * HandleTargetPositionChanged expects that renderer to exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityViewBehaviour_SlingShotView : EntityBehaviourBase<EntityView>
{
    public AnimationCurve ParabelShape;
    public int ParabelPieces;
    public Material LineMaterial;
    public float LineWidth;

    public float HeightFactor = 5f;

    private LineRenderer ParabelRenderer;
    private Vector3 CurrentTargetPosition;


    public override string BehaviourId
    {
        get
        {
            return "SlingShotView";
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.GenericData.OnValueChanged += HandleValueChanged; 

    }

    private void HandleValueChanged(string valueName)
    {
        if (valueName == "SlingShotTargetPosition")
        {
            HandleTargetPositionChanged();
        }
        else if (valueName == "HasSlingShotTarget")
        {
            HandleHasSlingShortTargetChanged(Model.GenericData.GetBool("HasSlingShotTarget"));
        }
    }

    private void HandleHasSlingShortTargetChanged(bool newState)
    {
        if (newState)
        {
            // The renderer starts with no points, and its width and material come from the
            // inspector fields.
            ParabelRenderer = gameObject.AddComponent<LineRenderer>();
            ParabelRenderer.SetPositions(new Vector3[0]);
            ParabelRenderer.startWidth = LineWidth;
            ParabelRenderer.endWidth = LineWidth;
            ParabelRenderer.material = LineMaterial;
        }
        else
        {
            Destroy(ParabelRenderer);
        }
    }


    private void HandleTargetPositionChanged()
    {
        CurrentTargetPosition = Model.GenericData.GetFieldValue<Vector3>("SlingShotTargetPosition");
        Vector3 direction = CurrentTargetPosition - Model.OwnEntity.transform.position;
        List<Vector3> parabelPositions = new List<Vector3>();
        for (int i = 0; i < ParabelPieces; i++)
        {
            // Progress runs from 0 up to (ParabelPieces-1)/ParabelPieces, so the last point stops
            // short of the target. With 4 pieces, the samples sit at 0, 0.25, 0.5 and 0.75 of the
            // way.
            float stepProgress = (float)i / (float)ParabelPieces;

            Vector3 piecePos = Model.transform.position + direction * stepProgress;
            // The curve height replaces the z of the straight-line point, with a minus sign. A
            // curve value of 0.5 with HeightFactor 5 gives z = -2.5.
            piecePos.z = -ParabelShape.Evaluate(stepProgress) * HeightFactor;
            parabelPositions.Add(piecePos);
        }
        // The count is set before SetPositions, because SetPositions only fills as many points as
        // positionCount allows.
        ParabelRenderer.positionCount = ParabelPieces;
        ParabelRenderer.SetPositions(parabelPositions.ToArray());
    } 

}
