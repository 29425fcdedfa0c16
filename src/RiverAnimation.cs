using UnityEngine;
public class RiverAnimation : MonoBehaviour
{
    [SerializeField]
	private Renderer river;

    [SerializeField]
	private int materialID;

    [SerializeField]
	private float speed;

    [SerializeField]
	private float offsetX;

    [SerializeField]
	private float offsetY;

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Offset grows per frame by direction times speed times frame time, so scrolling rate does
        // not depend on frame rate.
        float offset1 = this.offsetX * Time.deltaTime * this.speed;
        float offset2 = this.offsetY * Time.deltaTime * this.speed;
        // The offset is read from and written to the material at materialID.
        var offset = (Vector2)this.river.materials[this.materialID].GetTextureOffset("_MainTex");
        this.river.materials[this.materialID].SetTextureOffset("_MainTex", new Vector2(offset.x + offset1, offset.y + offset2));
    }
}
