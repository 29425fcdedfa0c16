/*
 * Spawns a repeating stream of effect objects that travel along a curved path from StartPos to
 * TargetPos, each with an arrow head facing the target. Setup must run first. It creates the list
 * and calculator, plus a Stopwatch whose time-up event calls SpawnFx, started with FxSpawnSpeed.
 * Update does nothing before that. Each frame it advances the spawn watch and every effect's own
 * watch, places each effect by its age, and drops those older than LineLifeTime. Reset destroys
 * all live effects and stops spawning.
 */
using System.Collections.Generic;
using UnityEngine;
using Warzone.Systems;

public class NextMissionLineHandler : MonoBehaviour {
    public GameObject FxPrefab;
    public float FxSpawnSpeed; // In seconds

    public float LineLifeTime = 5.0f;  // lifetime of objects spawned from FxSpawnSpeed until they disappear (movement might be done before...)

    public AnimationCurve LineShape;
    public float ShapeHeightFactor;
    public float TravelSpeed;
    /// <summary>
    /// Passed to the calculator as TravelMinDistance.
    /// </summary>
    private float MinDistance = 1f;

    private Stopwatch FxSpawnWatch;

    private List<LineFX> LineFXs;

    private Vector3 StartPos;
    private Vector3 TargetPos;

    private ParabelFollowPosCalculator PosCalculator;
    
    private bool SetupFinished;

    private struct LineFX {
        public GameObject FXGameObject;
        public GameObject ArrowHead;
        public Stopwatch LifeTimeWatch;
    }

    public void Setup(Vector3 startPos, Vector3 targetPos)  {
        LineFXs = new List<LineFX>();
        PosCalculator = new ParabelFollowPosCalculator();

        StartPos = startPos;
        TargetPos = targetPos;

        FxSpawnWatch = new Stopwatch();
        FxSpawnWatch.OnTimeIsUp += SpawnFx;
        FxSpawnWatch.Start(FxSpawnSpeed);
        
        SetupFinished = true;
    }

    private void SpawnFx() {
        // Runs from the spawn watch's time-up event. The watch is reset before the new effect is
        // created.
        FxSpawnWatch.Reset();

        GameObject obj = Instantiate(FxPrefab, StartPos, Quaternion.identity);

        LineFX fx = new LineFX();

        fx.FXGameObject = obj;
        // The prefab needs a child named "ArrowHead". Transform.Find returns null otherwise, and
        // reading gameObject then throws.
        fx.ArrowHead = obj.transform.Find("ArrowHead").gameObject;
        fx.LifeTimeWatch = new Stopwatch();
        fx.LifeTimeWatch.Start(float.PositiveInfinity); // never time out so that objects happily remain until they are collected by Update() below

        LineFXs.Add(fx);
    }

    private void Update() {
        if(!SetupFinished) {
            return;
        }

        FxSpawnWatch.UpdateTime();  // spawn new particle at this rate

        // Survivors go into a new list, so LineFXs is never changed while it is being iterated.
        List<LineFX> liveLines = new List<LineFX>();

        foreach(LineFX fx in LineFXs) {
            fx.LifeTimeWatch.UpdateTime();  

            ParabelFollowPosCalculator.Config config = new ParabelFollowPosCalculator.Config{
                StartPos = this.StartPos,
                TargetPos = this.TargetPos,
                PositionCurve = LineShape,
                PosHeightFactor = ShapeHeightFactor,
                TravelSpeed = TravelSpeed,
                TravelMinDistance = MinDistance,
                HeightAxis = ParabelFollowPosCalculator.HeightAxis.y // for 2d mission selection layout
            };

            // The same configuration is reapplied for every effect, and only the elapsed time
            // differs between calls.
            PosCalculator.Setup(config);

            ParabelFollowPosCalculator.Result res = PosCalculator.CalculateNewPosition( fx.LifeTimeWatch.TimePassedSinceStart );
            
            // With LineLifeTime 5, an effect aged 5 seconds or more is destroyed and left out of
            // the next list, whatever position was computed for it.
            if(fx.LifeTimeWatch.TimePassedSinceStart >= LineLifeTime) {
                Destroy(fx.FXGameObject);
            }
            else {
                fx.FXGameObject.transform.position = res.NewPos;
                fx.ArrowHead.transform.LookAt(TargetPos);

                liveLines.Add(fx);
            }
        }

        LineFXs = liveLines;
    }

    /// <summary>
    /// Setup can be called again afterwards to start a fresh stream, because it recreates the list
    /// and the watches.
    /// </summary>
    public void Reset() {
        if (LineFXs == null) {
            return;
        }

        foreach(LineFX fx in LineFXs) {
            Destroy(fx.FXGameObject);
        }

        LineFXs.Clear();
        FxSpawnWatch.Stop();
    }
}
