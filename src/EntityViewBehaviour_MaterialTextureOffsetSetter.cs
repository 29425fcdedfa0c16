/*
 * Abstract base that sets a texture offset on the materials of a list of renderers, choosing the
 * offset by a config id from OffsetConfigurations. Subclasses call SetMaterialOffsets with an id,
 * and the last id that succeeded is remembered. That id is reapplied when the model fires
 * "OnPlayerMaterialSet" with true, so a newly assigned material receives the same offset. Only the
 * main texture property is mapped to a shader name.
 */
using System.Collections.Generic;
using UnityEngine;
using Warzone.Systems;

public abstract class EntityViewBehaviour_MaterialTextureOffsetSetter : EntityBehaviourBase<EntityView>
{

	public List<Renderer> HandledRenderers;
	public List<MaterialOffsetConfig> OffsetConfigurations;
	/// <summary>
	/// Stays null until a lookup succeeds, so material events before then change nothing.
	/// </summary>
	private string LastOfffsetId;

    public override string BehaviourId
    {
        get
        {
             return "MaterialTextureOffsetSetter"; 
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    { 
    	base.Setup(model, behaviourHandler);
    	Model.OnGenericEvent += HandleGenericEventFired;
    }

	[System.Serializable]
	public struct MaterialOffsetConfig
	{
		public string ConfigId;
		public TexturePropertyType Type;
        public Vector2 Offset;
	}

    private void HandleGenericEventFired(string eventName, object eventArgument)
    {
        if(eventName == "OnPlayerMaterialSet")
        {
            // The event argument must be a boxed bool; null or any other type throws here.
            bool realMatSet = (bool) eventArgument;
            if(realMatSet && !string.IsNullOrEmpty(LastOfffsetId)){
                SetMaterialOffsets(LastOfffsetId);
            }
        }
    }

    protected virtual void SetMaterialOffsets(string offsetId)
    {
		// MaterialOffsetConfig is a struct, so a failed Find returns a default value with a null
		// ConfigId rather than null. The check below catches that case.
		var config = OffsetConfigurations.Find(x => x.ConfigId == offsetId);
		if(string.IsNullOrEmpty(config.ConfigId) || config.ConfigId != offsetId)
		{
			PrintBehaviourMessage(string.Format("Coudln't find MaterialOffsetConfig for id: {0}",offsetId), LogType.Error);
			return;
		}
		var propertyName = GetPropertyNameForType(config.Type);
		if(string.IsNullOrEmpty(propertyName))
		{
			PrintBehaviourMessage("Returned property name is null or emppty!",LogType.Error);
			return;
		}
		foreach(var rend in HandledRenderers)
		{
			// Reading Renderer.material gives each renderer its own material instance, so the
			// shared material is not altered.
			rend.material.SetTextureOffset(propertyName, config.Offset);
		}
        // Stored only after a successful apply, so a failed id keeps the previous one for later
        // reapplying.
        LastOfffsetId = offsetId;
    }

    private string GetPropertyNameForType(TexturePropertyType type)
    {
    	switch (type) {
    		case TexturePropertyType.MainTex:
    			return "_MainTex";
    		default:
    			PrintBehaviourMessage(string.Format("Unhandled TexturePropertyType: {0}",type.ToString()),LogType.Error);
    			// None and any unmapped type return null. SetMaterialOffsets then logs an error
    			// and applies nothing.
    			return null;
    	}
    }

    protected override void OnDestroyBehaviour()
    {
		base.OnDestroyBehaviour();
    }

	public enum TexturePropertyType {
		None,
		MainTex
	}
}
