/*
 * Tutorial action that moves every object with a given tag, anywhere in the hierarchies of
 * entities in play, onto a named layer, optionally skipping the bottom player's entities.
 */
using UnityEngine;
using System.Collections.Generic;

public class TMA_SetTaggedObjectLayer : TutorialMatchActionBase
{
    #region Properties

    public string Tag_s
    {
        get;
        set;
    }

    public string LayerId_s
    {
        get;
        set;
    }

    public bool OnlyUseEnemyGOs_b
    {
        get;
        set;
    }
    #endregion
    #region Override Methods

    public override void Initialize(TutorialMatchController controller, NUFStepSerializedFields mapping)
    {
        base.Initialize(controller, mapping);
        Tag_s = mapping.GetStringAt(0);
        LayerId_s = mapping.GetStringAt(1);
        // Field 0 is the tag, field 1 the layer name and field 2 the bottom-player filter.
        OnlyUseEnemyGOs_b = mapping.GetBoolAt(2);   
    }

    public override void Activate()
    {
        base.Activate();
        List<GameObject> gosWithTag = new List<GameObject>();
        foreach (Entity entity in Level.Instance.EntitiesInPlay)
        {
            // With the filter on, entities owned by BottomPlayer are skipped, so only entities in
            // other slots are searched.
            if (entity.Model.PlayerSlotBelongingTo == PlayerSlot.BottomPlayer && OnlyUseEnemyGOs_b)
            {
                continue;
            }
            List<GameObject> entityGosWithTag = GetObjectsWithTagInChildren(entity.gameObject);
            entityGosWithTag.ForEach(x =>
                {
                    gosWithTag.Add(x);
                });
        }

        foreach (GameObject go in gosWithTag)
        {
            // NameToLayer converts the name to its layer index for each object; it returns -1 for
            // a name that is not a defined layer.
            go.layer = LayerMask.NameToLayer(LayerId_s);
        }

        MarkActionAsFinished();
    }

    /// <summary>
    /// Walks the hierarchy depth-first and collects the children's matches before the object
    /// itself, so a tagged entity root is included too.
    /// </summary>
    public List<GameObject> GetObjectsWithTagInChildren(GameObject go)
    {
        List<GameObject> result = new List<GameObject>();
        foreach (Transform tr in go.transform)
        {
            List<GameObject>childTaggedGos = GetObjectsWithTagInChildren(tr.gameObject);
            childTaggedGos.ForEach(x => 
                {
                    result.Add(x);
                });
        }

        if (go.tag == Tag_s)
        {
            result.Add(go);
        }

        return result;
    }
    #endregion
}
