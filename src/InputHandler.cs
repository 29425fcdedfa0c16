/*
 * Turns Unity mouse and keyboard input into click, drag and key events each frame, and places a
 * drop marker while a card is being dragged. Update clears the cached playfield point, then
 * TestForInput tracks one press at a time: a press records the start position and the entity under
 * the cursor, moving far enough starts a drag unless the card dragger is dragging, and release
 * ends the drag or reports a clicked entity. UpdateDropHandle then projects the mouse into the
 * world, clamps it into the local player's drop zones or the level bounds, snaps it to the grid,
 * and searches outward ring by ring for a cell free of blocking colliders. SetupDropHandle sets
 * the marker size and whether that collider test applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrueSync;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class InputHandler : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it holds the last instance that woke and is null before any has.
    /// </summary>
    public static InputHandler _instance;
    public static InputHandler Instance {
        get { return _instance; }
    }

    public bool IsDragging;
    /// <summary>
    /// Screen-space position in pixels, read live each time, not a world position.
    /// </summary>
    public Vector3 CurrentDragPos {
        get {
            return Input.mousePosition;
        }
    }
    /// <summary>
    /// Last frame's position minus this frame's, so it points opposite to the mouse movement.
    /// </summary>
    public Vector3 DeltaDrag { get; set; }
    public Vector3 StartDragPos;
    private Vector3 DragPosLastFrame;
    /// <summary>
    /// Only its magnitude is used, as the distance test that starts a drag.
    /// </summary>
    public Vector3 TotalDrag {
        get {
            return StartDragPos - CurrentDragPos;
        }
    }

    /// <summary>
    /// Set by a press, and cleared on release, at the end of a drag, and whenever the card dragger
    /// starts dragging, so a card drag cancels a press this handler is tracking.
    /// </summary>
    private bool	IsRegisteredForDrag;
    /// <summary>
    /// Measured in screen pixels: a press at (100,100) moved to (112,116) covers exactly 20 and
    /// starts a drag.
    /// </summary>
    public float	DragMinDistance = 20f;

    public Entity CurrentlyDraggedEntity;

    /// <summary>
    /// Uses the cached point when set; otherwise casts a 1000-unit ray from the main camera and
    /// returns the hit on an object tagged Ground, or Vector3.zero when nothing is hit.
    /// </summary>
    public Vector3 MousePosProjectedOnPlayfield {
        get {
            if (_precalculatedMousePosProjectPoint != null) {
                return _precalculatedMousePosProjectPoint.Value;
            }
            else {
                PhysicsHelper.RayWrapper ray = new PhysicsHelper.RayWrapper(Camera.main.ScreenPointToRay(Input.mousePosition), 1000f);
                var possibleMousePos = PhysicsHelper.GetCollisionPointOfObjectWithTag(ray, "Ground", PhysicsHelper.PhysicsType.Physics3D);
                if (possibleMousePos != null) {
                    return possibleMousePos.Value;
                }
                else {
                    return Vector3.zero;
                }
            }
        }
    }
    /// <summary>
    /// Cleared at the start of each Update so a value never carries into the next frame.
    /// </summary>
    private Vector3? _precalculatedMousePosProjectPoint;

    #region Eventhandling
    /// <summary>
    /// Each event starts with an empty delegate, so Invoke needs no null check even with no
    /// subscribers.
    /// </summary>
    public event System.Action<Vector3> OnStartDragging = delegate { };
    public event System.Action<Vector3> OnDragging = delegate { };
    public event System.Action<Vector3> OnStopDragging = delegate { };

    public event System.Action<TSVector> OnClicked = delegate { };
    public event System.Action<KeyCode> OnKeyDown = delegate { };
    public event Action<Entity> OnClickedEntity = delegate { };

    public event Action<Entity> OnStartedDraggingEntity = delegate { };
    public event Action<Entity> OnDraggingEntity = delegate { };

    #endregion Eventhandling

    public GameObject	UnitDropHandle;
    public bool			UseGrid;
    public float		GridSize;
    /// <summary>
    /// Set by SetupDropHandle; while false, TestIfHitSth reports no hits and the marker follows the
    /// cursor directly.
    /// </summary>
    private bool        CheckLayersOnDrop = false;

    public LayerMask LayerMask;

    void Awake() {
        _instance = this;
    }

	void Start () {
        // Lets a card drag that starts cancel any press this handler is tracking.
        CardDragHandler.Instance.OnStartDraggingCard += HandleCardDraggerStartedDragging;
	}

    void HandleCardDraggerStartedDragging() {
        IsRegisteredForDrag = false;
    }

    void Update() {        
        _precalculatedMousePosProjectPoint = null;
        TestForInput();
        UpdateDropHandle();
    }

    public void UpdateDropHandle() {
        // The marker is only moved while a card is being dragged.
        if (!CardDragHandler.Instance.IsCurrentlyDragging) {
            return;
        }

        Vector3 totalPos = GetMouseWorldPos();
        Vector3 posForDropFinal = totalPos;

        // Units are pulled into the nearest allowed drop zone; spells only need to stay inside the
        // level bounds.
        if (!Level.Instance.PlayerIsHoldingSpell) {
            totalPos = GetClosestPosInAllowedDropZones(totalPos);
        }
        else {
            if (!Level.Instance.TotalLevelDimensions.Collider.bounds.Contains(totalPos)) {
                totalPos = Level.Instance.TotalLevelDimensions.Collider.bounds.ClosestPoint(totalPos);
            }
        }

        // Example with GridSize 0.5: (1.3, -0.2, 0.1) becomes (1.5, 0, 0).
        if (UseGrid) {
            totalPos =  GetTiledMousePosFromPos(totalPos);                
        }
            
        bool hitSth, hitLandmark;
        TestIfHitSth(totalPos, out hitSth, out hitLandmark);

        posForDropFinal = totalPos;

        // A free cell takes the marker at once; otherwise the search below starts.
        if (!hitSth && !hitLandmark) {
            UnitDropHandle.transform.position = posForDropFinal.ToVector2();
        }
        else {
            Vector3 testPosition = totalPos;
            Vector3 finalTestPosition = testPosition;
            
            List<Vector2> positionsOnAxes = new List<Vector2>();
            List<Vector2> testPositionOffsets = new List<Vector2>();

            // The first ring: the eight cells around the snapped position, in order around it.
            testPositionOffsets.Add(new Vector2(-1, -1));
            testPositionOffsets.Add(new Vector2(0, -1));
            testPositionOffsets.Add(new Vector2(1, -1));
            testPositionOffsets.Add(new Vector2(1, 0));
            testPositionOffsets.Add(new Vector2(1, 1));
            testPositionOffsets.Add(new Vector2(0, 1));
            testPositionOffsets.Add(new Vector2(-1, 1));
            testPositionOffsets.Add(new Vector2(-1, 0));

            List<Vector2> testPositions = new List<Vector2>();
            testPositionOffsets.ForEach(x => testPositions.Add(x * GridSize));

            int index = 0;
            int ring = 1;
            // The diagonal of the level bounds caps how far the rings may grow.
            float searchLimit = Level.Instance.TotalLevelDimensions.Collider.bounds.size.magnitude;
            // Loops until a free cell is found or the rings grow past the level size; then the
            // last tested cell is kept.
            while (hitSth || hitLandmark) {
                
                // Each candidate is clamped into the local player's drop zones, also when a spell
                // is held.
                testPosition = totalPos + testPositions[index].ToVector3();
                finalTestPosition = GetClosestPosInAllowedDropZones(testPosition);
                posForDropFinal = finalTestPosition;
                TestIfHitSth(finalTestPosition, out hitSth, out hitLandmark);

                index++;
                // After the last cell of a ring, the next ring's offsets are built from this one.
                if (index == testPositionOffsets.Count) {
                    
                    positionsOnAxes = new List<Vector2>();
                    Vector2 center = testPositionOffsets[0];

                    for (int i = 0; i < testPositionOffsets.Count; i++) {
                        Vector2 vec = testPositionOffsets[i];
                        // Corners with equal coordinates give three cells one step further out,
                        // e.g. (-1,-1) gives (-2,-2), (-2,-1) and (-1,-2).
                        if (vec.x == vec.y) {
                            Vector2 edgeToRight = new Vector2();
                            edgeToRight.x = vec.x + Mathf.Sign(vec.x);
                            edgeToRight.y = vec.y + Mathf.Sign(vec.y);

                            Vector2 edgeMiddle = new Vector2();
                            edgeMiddle.x = vec.x + Mathf.Sign(vec.x);
                            edgeMiddle.y = vec.y;

                            Vector2 edgeLeft = new Vector2();
                            edgeLeft.x = vec.x;
                            edgeLeft.y = vec.y + Mathf.Sign(vec.y);

                            positionsOnAxes.Add(edgeToRight);
                            positionsOnAxes.Add(edgeMiddle);
                            positionsOnAxes.Add(edgeLeft);

                        }
                        else {                          
                            Vector2 edge = new Vector2();
                            // Edge cells step outward along their larger coordinate, so a zero
                            // coordinate is never moved.
                            if (Mathf.Abs(vec.y) > Mathf.Abs(vec.x)) {
                                edge.x = vec.x;
                                edge.y = vec.y + Mathf.Sign(vec.y);
                            } else {
                                edge.x = vec.x + Mathf.Sign(vec.x);
                                edge.y = vec.y;
                            }
                            positionsOnAxes.Add(edge);
                        }
                    }
                    index = 0;
                    testPositionOffsets = positionsOnAxes;

                    testPositions = new List<Vector2>();
                    testPositionOffsets.ForEach(x => testPositions.Add(x * GridSize));
                    
                    // The new ring's scaled offsets are ordered by distance to the projected mouse
                    // point before the next pass.
                    ListHelper.SortListByDistanceToElement<Vector2>(testPositions, (Vector2)MousePosProjectedOnPlayfield, vector2Element => (Vector3?)(Vector3)vector2Element);

                    ring++;
                    // The GridSize check stops a search that could otherwise never grow; with
                    // GridSize 1 and a 30-unit diagonal, at most 30 rings are tried.
                    if (GridSize <= 0 || ring * GridSize > searchLimit) {
                        break;
                    }
                }
            }
            // If the search gave up, the marker goes to the last tested cell, even if it is
            // blocked.
            UnitDropHandle.transform.position = posForDropFinal.ToVector2();
        }
    }

    void TestIfHitSth(Vector3 pos, out bool hitBuilding, out bool hitLandmark) {
        hitBuilding = false;
        hitLandmark = false;
        // The box has the marker's scale as its size and no rotation.
        Collider2D[] cols = Physics2D.OverlapBoxAll(pos, UnitDropHandle.transform.localScale, 0);
        if (CheckLayersOnDrop) {
            foreach (Collider2D col in cols) {
                if (col.gameObject.layer == LayerMask.NameToLayer("Building")) {
                    hitBuilding = true;
                }
                if (col.gameObject.layer ==  LayerMask.NameToLayer("LandmarkHole")) {
                    hitLandmark = true;
                }
                if (col.gameObject.layer == LayerMask.NameToLayer("LandmarkWall")) {
                    hitLandmark =  true;
                }
                if (col.gameObject.layer == LayerMask.NameToLayer("Hidden")) {
                    Entity ent = col.gameObject.GetComponent<Entity>();
                    // On the Hidden layer only entities configured as buildings count as blocking.
                    if (ent != null && ent.Model.EntityConfig.UnitType == UnitType.Building) {
                        hitBuilding = true;
                    }
                }
            }
        }
    }
        

    /// <summary>
    /// This function gives the closest position inside all allowed drop-zones, based on starting position and player
    /// </summary>
    Vector3 GetClosestPosInAllowedDropZones(Vector3 pos) {
        PlayerSlot localPlayerSlot = GameManager.Instance.LocalPlayerFaction;

        List<DropZone> dropZones = DropZoneHandler.Instance.GetAllDropZonesForPlayer(localPlayerSlot);
        Vector3 bestFittingPos = Vector3.zero;
        // Best distance so far; starting at infinity makes the first zone win at once, and with no
        // zones the result is Vector3.zero.
        float bdut = float.PositiveInfinity;
        for (int i = 0; i < dropZones.Count; i++) {
            DropZone droZ = dropZones[i];
            Vector3 closestPosInZone = pos;
            if (!droZ.Collider.bounds.Contains(pos)) {
                closestPosInZone = droZ.Collider.bounds.ClosestPoint(pos);
            }
            Vector3 delta = closestPosInZone - pos;
            float dist = delta.magnitude;
            // A point inside a zone has distance 0. Example: pos x=5, zone A spans x 0..3
            // (distance 2), zone B x 6..8 (distance 1), so B's point x=6 is chosen; ties keep the
            // earlier zone.
            if (dist < bdut) {
                bestFittingPos = closestPosInZone;
                bdut = dist;
            }
        }
        return bestFittingPos;
    }

    void TestForInput() {
        if (IsDragging) {
            // Returns early, so this release raises no entity click and the key check below is
            // skipped for this frame.
            if (Input.GetMouseButtonUp(0)) {
                SetDragging(false);
                CurrentlyDraggedEntity = null;
                IsRegisteredForDrag = false;
                return;
            }
            DeltaDrag = DragPosLastFrame - CurrentDragPos;
            DragPosLastFrame = CurrentDragPos;

            OnDragging.Invoke(Input.mousePosition);
            if (CurrentlyDraggedEntity != null) {
                OnDraggingEntity.Invoke(CurrentlyDraggedEntity);
            }
        } else {
            if (Input.GetMouseButtonDown(0)) {
                Vector3 mouseWorldPos = GetMouseWorldPos();
                // OnClicked fires on every press with the world point converted to fixed-point
                // values, its z always 0.1.
                TSVector clickPosInWorld = new TSVector((FP)mouseWorldPos.x, (FP)mouseWorldPos.y, (FP)mouseWorldPos.z);
                OnClicked.Invoke(clickPosInWorld);
                // Only the first press of a gesture sets the start position and the entity that
                // may be dragged.
                if (!IsRegisteredForDrag) {
                    StartDragPos = CurrentDragPos;
                    IsRegisteredForDrag = true;

                    Entity hitEntity = GetEntityHit(Input.mousePosition);
                    CurrentlyDraggedEntity = hitEntity;
                }
            }            

            if (Input.GetMouseButton(0) && IsRegisteredForDrag) {
                if (TotalDrag.magnitude >= DragMinDistance) {
                    // A card drag in progress blocks this drag, so the two never run together.
                    if (CardDragHandler.Instance == null || !CardDragHandler.Instance.IsCurrentlyDragging) {
                        DragPosLastFrame = CurrentDragPos;
                        StartDragging();
                        if (CurrentlyDraggedEntity != null) {
                            OnStartedDraggingEntity.Invoke(CurrentlyDraggedEntity);
                        }
                    }
                }
            }

            // Reached only when no drag began, so a short press and release counts as a click on
            // the entity under the cursor.
            if (Input.GetMouseButtonUp(0)) {                
                IsRegisteredForDrag = false;
                Entity hitEntity = GetEntityHit(Input.mousePosition);
                if (hitEntity != null) {
                    OnClickedEntity.Invoke(hitEntity);
                }
            }
        }

        if (Input.anyKeyDown) {
            // Every KeyCode pressed this frame raises its own event.
            foreach(KeyCode kcode in Enum.GetValues(typeof(KeyCode))) {
                if (Input.GetKeyDown(kcode)) {
                    OnKeyDown.Invoke(kcode);
                }
            }
        }
    }

    Entity GetEntityHit(Vector3 mousePosition) {
        // The hit test uses the projected playfield point, not the parameter, and returns the
        // first Entity among the objects hit, in their returned order.
        Vector3 mmousePosition = MousePosProjectedOnPlayfield;
        var objHits = PhysicsHelper.GetObjectsHit(mmousePosition.ToVector2(), PhysicsHelper.PhysicsType.Physics2D);
        foreach (GameObject objHit in objHits) {
            Entity entity = objHit.GetComponent<Entity>();
            if (entity != null) {
                return entity;
            }
        }
        return null;
    }

    public void StartDragging(Vector3 startPos) {
        SetDragging(true, startPos);
    }

    public void StartDragging() {
        SetDragging(true);
    }

    /// <summary>
    /// Start events use the override when given, else the current mouse; stop events always use the
    /// current mouse.
    /// </summary>
    public void SetDragging(bool newState, Vector3? overrideStartPos = null) {
        Debug.Log("New dragging state: " + newState);
        IsDragging = newState;

        bool didOverride = overrideStartPos != null;

        if (newState) {
            Vector3 posToUse = didOverride ? overrideStartPos.Value : Input.mousePosition;
            OnStartDragging.Invoke(posToUse);
        }
        else {
            OnStopDragging.Invoke(Input.mousePosition);
        }
    }

    #region Helpers
    public Vector3 GetTiledMousePosFromPos(Vector3 pos) {
        // Each axis is rounded to the nearest multiple of GridSize; Mathf.Round sends halves to
        // the even integer, so 2.5 cells becomes 2.
        int mX = (int)Mathf.Round(pos.x / GridSize);
        int mY = (int)Mathf.Round(pos.y / GridSize);
        int mZ = (int)Mathf.Round(pos.z / GridSize);

        return new Vector3(mX * GridSize, mY * GridSize, mZ * GridSize);
    }

    /// <summary>
    /// Casts up to 1000 units against LayerMask; a miss leaves x and y at 0, and z is forced to 0.1
    /// either way.
    /// </summary>
    public Vector3 GetMouseWorldPos() {
        Vector3 mp = new Vector3(0, 0, 0);

        Ray myRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit camRayHit;
        if (Physics.Raycast(myRay, out camRayHit, 1000, (int)LayerMask)) {
            mp = camRayHit.point;
        }
        mp.z = 0.1f;
        return mp;
    }

    public void SetupDropHandle(float sizeW, float sizeH, UnitType unitTypeToSetupFor) {
        UnitDropHandle.transform.localScale = new Vector3(sizeW, sizeH, 1);

        // Only ground units and buildings check the blocking layers when placed.
        if (unitTypeToSetupFor == UnitType.Ground || unitTypeToSetupFor == UnitType.Building) {
            CheckLayersOnDrop = true;
        }
        else {
            CheckLayersOnDrop = false;
        }
    }
    #endregion
}
