/*
 * Animates fill changes made by other code: while idle, a fill that differs from last frame's
 * value starts an animation from the old value to the new one.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteFillAnimationHandlerAuomatic : SpriteFillAnimationHandler {

	protected override void StartInternal()
	{
		base.StartInternal();
	}
	float LastFill;

	private void HandleAnimationFinished()
	{
			UpdateLastFill();
	}

	protected override void UpdateInternal()
	{
		if(CurrentlyAnimating == false)
		{
			if(TargetSprite.fillAmount != LastFill)
			{
				HandleFillChanged();
			}
		}

		base.UpdateInternal();

		UpdateLastFill();
	}

	private void UpdateLastFill()
	{
			LastFill = TargetSprite.fillAmount;
	}
	private void HandleFillChanged()
	{
		ShowAnimatedFill(TargetSprite.fillAmount, LastFill);
	}
}
