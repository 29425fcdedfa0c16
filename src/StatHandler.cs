/*
 * Animates a number label counting up to a new total, while CurrentValue reports the target at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatHandler : MonoBehaviour
{
    [SerializeField]
    private Text textField;

	private float startValue;
	private float targetValue;

	private float lerpVal;

	public void AddAmount(float targetValue, float amount)
	{
		this.targetValue = targetValue;
		this.startValue = targetValue - amount;
		this.lerpVal = 0f;

		CancelInvoke("CountUp");

		InvokeRepeating("CountUp", 0.1f, 0.1f);
	}

	/// <summary>
	/// Shows the value before stepping, so a run shows 0, 0.1 … 1.0 of the way, about eleven ticks
	/// 0.1 apart.
	/// </summary>
	void CountUp()
	{
		float tempVal = Mathf.Lerp(startValue, targetValue, lerpVal);
		textField.text = tempVal.ToString("F0");

		if (lerpVal >= 1f)
		{
			CancelInvoke("CountUp");
		}

		lerpVal += 0.1f;
	}

	public float CurrentValue
	{
		get { return targetValue; }
	}
}
