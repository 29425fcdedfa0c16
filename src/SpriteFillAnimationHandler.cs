/*
 * Animates an Image's fillAmount from a start value to a target over FillAnimationTime seconds,
 * shaped by FillCurve and mapped into the MinFill to MaxFill range. ShowAnimatedFill starts a
 * Stopwatch and records the start and target. Each Update advances the stopwatch and sets the
 * fill. When the stopwatch reports time up, it is stopped and OnFillAnimtionFinished fires. Start
 * and Update run through virtual hooks that subclasses override.
 */
using Warzone.Systems;
using UnityEngine;
using System;
using UnityEngine.UI;

public class SpriteFillAnimationHandler : MonoBehaviour {

	public Image TargetSprite;

	public float FillAnimationTime = 1.0f;

	public AnimationCurve FillCurve;

	public event Action OnFillAnimtionFinished = () =>
	{ };

	protected bool CurrentlyAnimating
	{
		get
		{
			return Fillwatch != null && Fillwatch.IsRunning == true;
		}
	}

	[Range(0.0f, 1.0f)]
	public float MinFill;

	[Range(0.0f, 1.0f)]
	public float MaxFill = 1.0f;

	private Stopwatch Fillwatch;

	private float TargetFillAmount;

	private float ScaledStartFillAmount;

	float TotalAnimatedFillAmount
	{
		get
		{
			return MaxFill - MinFill;
		}
	}

	void Awake()
	{
		if (MaxFill < MinFill)
		{
			Debug.LogWarning("SpriteFillAnimationHandler: MaxFill cannot be smaller than MinFill!");
			MaxFill = MinFill;
		}
	}

	void Start()
	{
		StartInternal();

	}

	protected virtual void StartInternal()
	{

	}

	public void ShowAnimatedFill(float fillAmount, float startFill = 0.0f)
	{

		Fillwatch = new Stopwatch();
		Fillwatch.OnTimeIsUp += HandleTimeIsUp;
		Fillwatch.Start(FillAnimationTime);
		// A target outside 0 to 1 is logged and replaced by 0, which maps to MinFill.
		bool bAmountValid = fillAmount >= 0.0f && fillAmount <= 1.0f;
		TargetFillAmount = fillAmount;
		if (!bAmountValid)
		{
			Debug.LogError("SpriteFillAnimationHandler: FillAmount must be between 0 and 1!");
			TargetFillAmount = 0.0f;
		}

		// Only the start is clamped into the range here; the target is scaled into it in
		// UpdateInternal.
		ScaledStartFillAmount = Mathf.Clamp(startFill, MinFill, MaxFill);

		TargetSprite.fillAmount = startFill;

	}

	void Update()
	{
		UpdateInternal();
	}

	protected virtual void UpdateInternal()
	{
		if (CurrentlyAnimating == true)
		{
			Fillwatch.UpdateTime();
			float curveValie = FillCurve.Evaluate(Fillwatch.TimePastNormalized);

			// Example: MinFill 0.2, MaxFill 0.8, target 0.5 and start 0.2 give an end of
			// 0.2+0.6*0.5=0.5, and the curve moves the fill from 0.2 toward 0.5.
			float scaledFullFillAmount = MinFill + TotalAnimatedFillAmount * TargetFillAmount;
			float scaledAnimatedFillAmount = scaledFullFillAmount - ScaledStartFillAmount;

			float currentFill = ScaledStartFillAmount + curveValie * scaledAnimatedFillAmount;

			TargetSprite.fillAmount = currentFill;
		}
	}

	private void HandleTimeIsUp()
	{
		Fillwatch.Stop();
		OnFillAnimtionFinished();
	}


}
