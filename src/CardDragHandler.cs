/*
 * Moves one registered UI card with the pointer during a drag, shrinks it as it moves away from
 * where the drag began, and puts it back when the drag ends. Start subscribes to InputHandler's
 * start, drag and stop events. The start event records the pointer origin, RegisterDragCardObj
 * picks the object and remembers its anchored position, each drag event moves and scales it, and
 * the stop event restores scale and position and clears the target. The single instance is
 * published through Instance in Awake.
 */
using UnityEngine;

/*
    This is a global class that handles dragging cards that other classes can register themselves to
    If you need cards to be dragged, then basically register ui element that is being dragged, 
    so that this handler is moving it.
 */

public class CardDragHandler : MonoBehaviour
{
    private static CardDragHandler _instance;
    public static CardDragHandler Instance { get { return _instance; } }

    private GameObject TargetCardObj;

    private Vector3 StartDragMousePos;
    private Vector2 DraggedObjStartingPos;
    public float CardDragScaleFalloff = 175f;
    private DragDistanceType DragDistanceType;

    /// <summary>
    /// Set on every drag event. It is true only once the card has shrunk to zero scale, and it
    /// stays at its last value after the drag stops.
    /// </summary>
    public bool DraggedCardLeftDeck { get; set; }

    public event System.Action OnStartDraggingCard = () => { };
    public event System.Action OnStopDraggingCard = () => { };

    public System.Func<string> StopDragCallback;

    private RectTransform TargetCardRectTransform {
        get { return TargetCardObj.transform as RectTransform; }
    }

    private bool CurrentlyDragging;
    public bool IsCurrentlyDragging
    {
        get
        {
            return TargetCardObj != null;
        }
    }

    void Awake() {
        _instance = this;
    }

    void Start () {
        if (InputHandler.Instance != null) {
            InputHandler.Instance.OnStartDragging += HandleStartDraggingCard;
            InputHandler.Instance.OnDragging += HandleDraggingCard;
            InputHandler.Instance.OnStopDragging += HandleStopDragging;
        }
    }

    public void RegisterDragCardObj(GameObject obj, DragDistanceType dragDistType) {
        TargetCardObj = obj;
        DragDistanceType = dragDistType;
        // The object must have a RectTransform. Otherwise the cast yields null and this line
        // throws.
        DraggedObjStartingPos = TargetCardRectTransform.anchoredPosition;
        CurrentlyDragging = true;
        OnStartDraggingCard();
    }

    void HandleDraggingCard(Vector3 mousePos) {
        if (TargetCardObj == null) {
            return;
        }

        float cardScaleFalloff = CardDragScaleFalloff;
        if(DragDistanceType == DragDistanceType.UI) {
            // Downscale half
            cardScaleFalloff /= 2.0f;
        }
        
        float currentCanvasScale = IngameUI.Instance.Canvas.scaleFactor;
        // Dividing by the canvas scaleFactor turns screen pixels into canvas units. With a factor
        // of 2, a 200 pixel pointer move shifts the card by 100 units from its start position. The
        // offset is measured from whatever position the last start event recorded.
        Vector3 distanceToMouse = (mousePos - StartDragMousePos) / currentCanvasScale;
        TargetCardRectTransform.anchoredPosition = DraggedObjStartingPos + new Vector2(distanceToMouse.x, distanceToMouse.y);

        float maximumScaleDist = cardScaleFalloff;
        // With the default falloff of 175 and a UI drag, the limit is 87.5. A 50 unit drag gives 1
        // - 50/87.5 ≈ 0.43, and any drag of 87.5 or more clamps to 0.
        float scaleMultiplier = Mathf.Clamp01(1 - distanceToMouse.magnitude / maximumScaleDist);//"-" get used for that reduce size of card.
        TargetCardRectTransform.localScale = new Vector3(scaleMultiplier, scaleMultiplier, scaleMultiplier);
        DraggedCardLeftDeck = scaleMultiplier == 0 ;
    }

    void HandleStartDraggingCard(Vector3 mousePos) {
        StartDragMousePos = mousePos;
    }

    void HandleStopDragging(Vector3 ignoredObj) {
        // Stop events that arrive while no card is registered are ignored. The card always returns
        // to its starting position and full scale, whether or not it left the deck.
        if (CurrentlyDragging) {
            TargetCardRectTransform.localScale = new Vector3(1, 1, 1);
            TargetCardRectTransform.anchoredPosition = DraggedObjStartingPos;
            TargetCardObj = null;
            OnStopDraggingCard();
            CurrentlyDragging = false;
        }
    }

}
