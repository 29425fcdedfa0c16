/*
 * Moves the main camera between two anchor transforms as CurrentCamPosNormalized changes, mirrors
 * that move on each player's entity camera, and reports each frame's position change through
 * OnDeltaMapCamChange. Zoom-in, game-over and overtime sequences are started by animator triggers.
 * Animator state behaviours raise the zoom-finished events. Camera movement starts only after the
 * zoom-in has finished and dragging is allowed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class InGameCameraController : MonoBehaviour {

    public bool AllowDraggingCamera;

    public event Action<Vector3> OnDeltaMapCamChange = deltaPosChange => { };
    public event Action OnZoomInAnimationFinished = () => { };
    public event Action OnZoomOutAnimationFinished = () => { };

    public List<Vector3> EntityCamerasStartPos;
    public List<Camera> EntityCamerasForPlayers;
    public Vector3 ThisCamStartPos;
    public float PosChangeFactor = 0.001f;

    /// <summary>
    /// Offset from the second anchor to the first; with fewer than two anchors it is zero, which
    /// holds the camera at its start.
    /// </summary>
    public Vector3 TravelTotalPath
    {
        get
        {
            if (CameraPositions.Count > 1)
            {
                return CameraPositions[0].position - CameraPositions[1].position;
            }
            return Vector3.zero;
        }
    }
    public Vector3 TravelVector
    {
        get
        {
            if (CameraPositions.Count > 1)
            {
                return (CameraPositions[0].position - CameraPositions[1].position).normalized;
            }
            
            return Vector3.zero;
        }
    }



    public List<Transform> CameraPositions;
    public Animator MainAnimator;

    public static InGameCameraController Instance = null;

    /// <summary>
    /// Set when the zoom-in finished state is entered; Update does nothing before that.
    /// </summary>
    private bool InAnimationFinished = false;

    public float CurrentCamPosNormalized = 0f;

    public void Awake()
    {
        Instance = this;
    }

    public void PlayZoomIn()
    {
        MainAnimator.SetTrigger("Play");
    }

    internal void PlayZoomOut()
    {
        MainAnimator.SetTrigger("Gameover");
    }

    public void Start()
    {
        // Start positions for two entity cameras: the first anchor, and that point with x and y
        // negated, which mirrors it through the origin in the XY plane. CameraPositions needs at
        // least one entry here.
        EntityCamerasStartPos = new List<Vector3>();
        EntityCamerasStartPos.Add(CameraPositions[0].transform.position);

        var tempPosition = CameraPositions[0].transform.position;
        tempPosition.x *= -1;
        tempPosition.y *= -1;
        EntityCamerasStartPos.Add(tempPosition);

        ThisCamStartPos = CameraPositions[0].transform.position;
        Level.Instance.OnGameStateChanged += HandleGameStateChanged;
        // Wires the finished events to animator behaviours by their StateId; other states are
        // ignored.
        AnimatorEnteredState[] animationStates = MainAnimator.GetBehaviours<AnimatorEnteredState>();
        List<AnimatorEnteredState> animationStatesList = new List<AnimatorEnteredState>(animationStates);
        animationStatesList.ForEach(x =>
        {
            switch (x.StateId)
            {
                case "ZoomInFinished":
                    x.OnStateEntered += HandleZoomInFinished;
                    break;
                case "ZoomOutFinished":
                    x.OnStateEntered += HandleZoomOutFinished;
                    break;
                default:
                    break;
            }
        });
    }

    private void HandleGameStateChanged(MatchState newState)
    {
        if (newState == MatchState.Overtime)
        {
            MainAnimator.SetTrigger("Overtime");
        }
    }

    private void HandleZoomInFinished()
    {
        InAnimationFinished = true;
        OnZoomInAnimationFinished();
    }

    private void HandleZoomOutFinished()
    {
        OnZoomOutAnimationFinished();
    }

    private void Update()
    {
        if (InAnimationFinished == false)
        {
            return;
        }
        if (AllowDraggingCamera == false)
        {
            return;
        }

        if (InputHandler.Instance != null)
        {
            // Example: at 0 the camera sits at the first anchor; at 1 it sits at ThisCamStartPos
            // minus (first minus second anchor), which is the second anchor. delta is this frame's
            // movement and is reported even when zero.
            Vector3 deltaPos = (CurrentCamPosNormalized) * TravelTotalPath;
            Vector3 lastPos = transform.position;
            transform.position = ThisCamStartPos - deltaPos;
            Vector3 delta = lastPos - transform.position;
            OnDeltaMapCamChange(delta);
            // For a local Player2 the x offset is negated, so the entity cameras move the opposite
            // way along x. EntityCamerasForPlayers needs as many entries as EntityCamerasStartPos.
            int usedIndex = 1;
            if (GameManager.Instance != null)
            {
                usedIndex = (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player2) ? -1 : 1;
            }
            deltaPos.x *= usedIndex;
            for (int i = 0; i < EntityCamerasStartPos.Count; i++)
            {
                EntityCamerasForPlayers[i].transform.position = EntityCamerasStartPos[i] - deltaPos;
            }
        }
    }
}
