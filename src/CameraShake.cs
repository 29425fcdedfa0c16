/*
 * Shakes a set of cameras for ShakeDuration by offsetting each one from its rest position by a
 * fresh random amount every frame, then puts them back when the stopwatch runs out. Shake starts
 * or restarts the timer, Update applies offsets and advances the timer while it runs, and the
 * timer's OnTimeIsUp event calls StopShake to restore the positions.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Warzone.Systems;

public class CameraShake : MonoBehaviour
{
    public static CameraShake Instance;

    public float ShakeDuration;

    public Vector2 TopLeftMaxShakePos;
    public Vector2 BotRightMaxShakePos;

    public List<Camera> TargetCams;

    List<Vector3> TargetCamsOriginalPos;

    Stopwatch ShakeTimer;

    float CameraShakeFactor = 1f;

    void Awake()
    {
        Instance = this;
        ShakeTimer = new Stopwatch(StopWatchUpdateType.UnscaledTime);
        ShakeTimer.OnTimeIsUp += StopShake;
        
        TargetCamsOriginalPos = new List<Vector3>(TargetCams.Count);
    }

    public void Shake(float cameraShakeFactor = 1f)
    {
        CameraShakeFactor = cameraShakeFactor;

        // Rest positions are captured only on the first Shake, so a Shake issued mid-shake never
        // records shaken positions; indices pair TargetCams with these positions, so that list
        // must not change afterwards.
        if (TargetCamsOriginalPos.Count == 0)
        {
            foreach (Camera cam in TargetCams)
            {
                TargetCamsOriginalPos.Add(cam.transform.position);
            }
        }

        ShakeTimer.Start(ShakeDuration);
    }

    void Update()
    {
        if (ShakeTimer.IsRunning)
        {
            UpdateShake();
            ShakeTimer.UpdateTime();
        }
    }

    void UpdateShake()
    {
        Vector2 currentPos = GetRandomPos();

        for (int i = 0; i < TargetCams.Count; i++)
        {
            TargetCams[i].transform.position = TargetCamsOriginalPos[i] + currentPos.ToVector3();
        }
    }

    void StopShake()
    {
        ShakeTimer.Stop();

        for (int i = 0; i < TargetCams.Count; i++)
        {
            TargetCams[i].transform.position = TargetCamsOriginalPos[i];
        }
    }


    Vector2 GetRandomPos()
    {
        // Bounds scale with the factor, so corners at -0.5 and 0.5 with factor 2 give an x
        // anywhere from -1 to 1.
        float xPos = UnityEngine.Random.Range(TopLeftMaxShakePos.x * CameraShakeFactor, BotRightMaxShakePos.x * CameraShakeFactor);
        float yPos = UnityEngine.Random.Range(TopLeftMaxShakePos.y * CameraShakeFactor, BotRightMaxShakePos.y * CameraShakeFactor);

        return new Vector2(xPos, yPos);
    }

}
