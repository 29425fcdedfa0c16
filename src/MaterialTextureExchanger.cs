/*
 * Replaces the main texture of one material on a chosen renderer, either with a texture passed in
 * or with one loaded from Resources by id.
 */
using UnityEngine;

public class MaterialTextureExchanger : MonoBehaviour
{
    public Renderer ControlledRenderer;
    public string TextureBaseFolder;
    public int MaterialIndex;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Loads from TextureBaseFolder plus "/" plus the id; for example, a folder Skins and an id red
    /// load Skins/red. A texture that is missing or of the wrong type is ignored without logging.
    /// </summary>
    public void SetMaterialTexture(string textureId)
    {
        Texture tex = Resources.Load(TextureBaseFolder + "/" + textureId) as Texture;
        if(tex != null)
        {
            SetMaterialTexture(tex);
        }
    }

    public void SetMaterialTexture(Texture tex)
    {
        // Valid indices run from 0 to the material count minus one; anything outside that range is
        // logged and nothing changes.
        if(MaterialIndex < 0 || MaterialIndex > ControlledRenderer.materials.Length - 1)
        {
            Debug.LogError($"MaterialTextureExchanger: Unable to access material with index: {MaterialIndex}");
            return;
        }
        ControlledRenderer.materials[MaterialIndex].SetTexture("_MainTex", tex);
    }
}
