/*
 * Shows a two-sided conquer meter for one entity, splitting a signed status between two sliders:
 * positive values fill the local player's slider and negative values fill the other player's.
 * Setup stores the entity, subscribes to the model's remove and conquer-status events and to the
 * level's game-state event, then places the element once over the entity's projected screen
 * position. Destroy removes those subscriptions and destroys the GameObject. It runs when the
 * entity is removed or when the match state becomes Over.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// A conquer bar element that shows how a conquerable entity status is between 2 players and where it will render on screen
/// </summary>
public class ConquerBarElement : MonoBehaviour
{
    public Slider LocalPlayerSlider;
    public Slider OtherPlayerSlider;

    /// <summary>
    /// Added after the viewport position is scaled to the parent rect, so it is measured in the
    /// parent rect's units.
    /// </summary>
    public Vector2 ScreenOffset = new Vector2();

    public Entity ObservedEntity;

    private float _conquerFill;
    public float ConquerFill
    {
        get { return _conquerFill; }
        set
        {
            // Values outside -1..1 are clamped before the bars update; for example, 1.5 becomes 1
            // and fills only the local slider completely.
            _conquerFill = Mathf.Clamp(value, -1, 1);
            UpdatePlayerBarsFill(_conquerFill);
        }
    }

    public void Setup(Entity observedEntity)
    {
        ObservedEntity = observedEntity;

        // Setup must run before any handler or UpdatePosition, because they all dereference
        // ObservedEntity.
        ObservedEntity.Model.OnRemove += HandleEntityDestroyed;
        ObservedEntity.Model.OnConquerStatusChanged += HandleConquerStatusChanged;
        Level.Instance.OnGameStateChanged += HandleLevelStateChanged;

        UpdatePosition();
    }

    private void HandleLevelStateChanged(MatchState newState)
    {
        if (newState == MatchState.Over)
        {
            Destroy();
        }
    }

    public void Destroy()
    {
        ObservedEntity.Model.OnRemove -= HandleEntityDestroyed;
        ObservedEntity.Model.OnConquerStatusChanged -= HandleConquerStatusChanged;
        Level.Instance.OnGameStateChanged -= HandleLevelStateChanged;

        Destroy(gameObject);
    }

    private void HandleEntityDestroyed(Entity ignoredObj)
    {
        // Unsubscribes from the entity and the level before destroying the GameObject.
        Destroy();
    }

    private void HandleConquerStatusChanged(float newStatus)
    {
        UpdatePlayerBarsFill(newStatus);
    }

    private void UpdatePlayerBarsFill(float value)
    {
        // Only one slider is ever non-zero: a value of -0.4 gives a positive fill of 0 and a
        // negative fill of 0.4.
        var positiveFill = Mathf.Max(0, value);
        var negativeFill = -Mathf.Min(0, value);

        LocalPlayerSlider.value = positiveFill;
        OtherPlayerSlider.value = negativeFill;
    }

    private void UpdatePosition()
    {
        var parentRectTransform = transform.parent as RectTransform;
        var thisRectTransform = transform as RectTransform;

        //Project position
        var projectedPosition = (Vector2)Camera.main.WorldToViewportPoint(ObservedEntity.transform.position);
        // Clamping the viewport fraction to 0.005..0.98 keeps the bar inside the parent even when
        // the entity projects off-screen.
        projectedPosition.x = Mathf.Clamp(projectedPosition.x, 0.005f, 0.98f);
        projectedPosition.y = Mathf.Clamp(projectedPosition.y, 0.005f, 0.98f);

        //Remap to RectTransform space
        projectedPosition.x *= parentRectTransform.rect.width;
        // Scales the 0..1 viewport fraction to the parent's size; for example, x = 0.5 on an
        // 800-wide parent gives 400.
        projectedPosition.y *= parentRectTransform.rect.height;

        //Inject offset
        projectedPosition += ScreenOffset;

        //Set it in the final position
        thisRectTransform.anchoredPosition = projectedPosition;
    }

    /// <summary>
    /// Unity calls this whenever the GameObject is destroyed, including after Destroy(). Removing a
    /// handler that is not subscribed leaves a C# event unchanged.
    /// </summary>
    void OnDestroy()
    {
        ObservedEntity.Model.OnDestroyed -= HandleEntityDestroyed;
        ObservedEntity.Model.OnConquerStatusChanged -= HandleConquerStatusChanged;
    }
}
