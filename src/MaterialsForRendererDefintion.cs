using System;

/// <summary>
/// The materials of one of a unit's renderers, for units with several renderers
/// (EntityModel.MaterialsPerRenderer).
/// </summary>
[Serializable]
public class MaterialsForRendererDefintion
{
}
