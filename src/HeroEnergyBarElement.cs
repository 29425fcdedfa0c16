using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls a part of the hero energy bar.
/// </summary>
public class HeroEnergyBarElement : MonoBehaviour {

  /// <summary>
  /// Graphical representation of the fill amount.
  /// </summary>
  public Image ImgFill;

	/// <summary>
	/// The animator handling activation of a graphical effect.
	/// </summary>
	public Animator Animator;

	/// <summary>
	/// The fill energy value below which this bar is set to visually empty.
	/// </summary>
	private float MinFillThreshold;

  /// <summary>
  /// The fill energy value above which this bar is set to visually full.
  /// </summary>
	private float MaxFillThreshold;

	/// <summary>
	/// The fill length between min and max thresh.
	/// </summary>
	private float FillLength
	{
		get
		{
			return MaxFillThreshold - MinFillThreshold;
		}
	}

	/// <summary>
	/// Setups this hero bar.
	/// </summary>
	public void Setup(float minFill, float maxFill)
	{
		MinFillThreshold = minFill;
		MaxFillThreshold = maxFill;

    // Initialize with empty.
    ImgFill.fillAmount = 0f;
	}

	/// <summary>
	/// Updates the fill for a new given value.
	/// </summary>
	public void UpdatForFill(float newFillValue)
	{
		// Determine actual fill
		float fillIntervalStart = (newFillValue / 100f) - MinFillThreshold;
		// Maps total energy (0..100) to this segment; with thresholds 0.33..0.66 and energy 50,
		// (0.5-0.33)/0.33 is about 0.52 fill. Equal thresholds divide by zero.
		float actualFill = fillIntervalStart / FillLength;
		actualFill = Mathf.Clamp01(actualFill);

		ImgFill.fillAmount = actualFill;

    // Determine if the animator should switch to the full hero energy state.
    SetGlow(actualFill >= 1f);
	}

  /// <summary>
  /// Sets the glow of this bar.
  /// </summary>
  private void SetGlow(bool newActivation)
  {
    Animator.SetBool("PowerUp", newActivation);
  }
}
