/*
 * Rotates the city camera pivot by dragging. The offset from the drag start, scaled by DragFactor,
 * becomes a target that is added to StartRotation and clamped to the borders, and Update eases the
 * pivot toward it. Releasing resets the target, so the camera drifts back to StartRotation.
 * Dragging is ignored while the UI handler reports the clan level-up animation as shown.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClanCityCamMoveHandler : MonoBehaviour
{
  public GameObject CameraRotationGameObject;
  public EventTrigger EventReceiver;
  public float DragFactor;
  public ClanCityCamMoveHandler.RotationBorder RotationBorders;
  public Vector3 StartRotation;
  public float LerpBaseSpeed;
  public float LerpEaseOutBeginAngle;
  public AnimationCurve LerpEaseOutCurve;
  public ClanCityUIHandler UIHandler;
  private Vector2 MouseDragStartPos;
  private Vector2 RotationTarget;
  private bool AllowDrag = true;

  private void Awake()
  {
    this.UIHandler.OnClanLevelUpAnimationStateChanged += new Action<bool>(this.HandleAnimationStateChanged);
  }

  private void Start()
  {
    this.RegisterEventTrigger(EventTriggerType.BeginDrag, new Action<PointerEventData>(this.OnBeginDrag));
    this.RegisterEventTrigger(EventTriggerType.Drag, new Action<PointerEventData>(this.OnDrag));
    this.RegisterEventTrigger(EventTriggerType.EndDrag, new Action<PointerEventData>(this.OnEndDrag));
    this.RotationTarget = Vector2.zero;
  }

  private void HandleAnimationStateChanged(bool newShowState)
  {
    // If this turns off mid-drag, OnEndDrag is ignored too, and the last drag target stays until
    // dragging is allowed again.
    this.AllowDrag = !newShowState;
    Debug.Log((object) ("Set AllowDrag" + this.AllowDrag.ToString()));
  }

  /// <summary>
  /// Shifts negative border angles into the 0-360 range, so a MinY of -20 becomes 340.
  /// </summary>
  private void ValidateRotationBorders()
  {
    if ((double) this.RotationBorders.MinX < 0.0)
      this.RotationBorders.MinX += 360f;
    if ((double) this.RotationBorders.MaxX < 0.0)
      this.RotationBorders.MaxX += 360f;
    if ((double) this.RotationBorders.MinY < 0.0)
      this.RotationBorders.MinY += 360f;
    if ((double) this.RotationBorders.MaxY >= 0.0)
      return;
    this.RotationBorders.MaxY += 360f;
  }

  private void RegisterEventTrigger(EventTriggerType triggerType, Action<PointerEventData> triggerDelegate)
  {
    EventTrigger.Entry entry = new EventTrigger.Entry();
    entry.eventID = triggerType;
    // EventTrigger delivers BaseEventData; the cast expects drag events to supply
    // PointerEventData.
    entry.callback.AddListener((UnityEngine.Events.UnityAction<BaseEventData>) (data => triggerDelegate((PointerEventData) data)));
    this.EventReceiver.triggers.Add(entry);
  }

  public void OnBeginDrag(PointerEventData data)
  {
    if (!this.AllowDrag)
      return;
    this.MouseDragStartPos = data.position;
  }

  public void OnDrag(PointerEventData data)
  {
    if (!this.AllowDrag)
      return;
    // In LerpToRotationTarget, vertical drag becomes pitch and horizontal drag becomes yaw.
    // Dragging 100 pixels left with DragFactor 0.1 gives a target x of 10, which lowers the yaw by
    // 10 degrees.
    this.RotationTarget = (this.MouseDragStartPos - data.position) * this.DragFactor;
  }

  public void OnEndDrag(PointerEventData data)
  {
    if (!this.AllowDrag)
      return;
    this.RotationTarget = Vector2.zero;
  }

  private void Update()
  {
    this.LerpToRotationTarget();
  }

  private void LerpToRotationTarget()
  {
    float rotationX = Mathf.Clamp(this.StartRotation.x + this.RotationTarget.y, this.RotationBorders.MinX, this.RotationBorders.MaxX);
    float rotationY = Mathf.Clamp(this.StartRotation.y - this.RotationTarget.x, this.RotationBorders.MinY, this.RotationBorders.MaxY);
    Vector3 euler = new Vector3(rotationX, rotationY, this.StartRotation.z);
    // Far from the target the lerp fraction is LerpBaseSpeed. Within LerpEaseOutBeginAngle it is
    // scaled by the curve at 1 - angle/beginAngle, so with a begin angle of 10 and 5 degrees left
    // the curve is read at 0.5.
    float t = this.LerpBaseSpeed;
    float a = Quaternion.Angle(this.CameraRotationGameObject.transform.localRotation, Quaternion.Euler(euler));
    if ((double) a <= (double) this.LerpEaseOutBeginAngle)
    {
      float x = a / this.LerpEaseOutBeginAngle;
      t = this.LerpBaseSpeed * this.LerpEaseOutCurve.Evaluate(1f - x);
    }
    this.CameraRotationGameObject.transform.localRotation = Quaternion.Lerp(this.CameraRotationGameObject.transform.localRotation, Quaternion.Euler(euler), t);
  }

  [Serializable]
  public struct RotationBorder
  {
    public float MinX;
    public float MaxX;
    public float MinY;
    public float MaxY;
  }
}
