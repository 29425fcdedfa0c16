/*
 * Drives a UI Slider with the ratio of CurrentValue to MaxValue. Start and Update call the virtual
 * hooks Setup and UpdateFillBar, which do nothing here. The slider therefore changes only when
 * UpdateFill is called, whether by a subclass hook or another caller.
 */
using UnityEngine;

public class FillBar : MonoBehaviour
{
    public float MaxValue;
    public float CurrentValue;

    public Vector2 Offset = new Vector2(0, 0);
    [SerializeField]
    private UnityEngine.UI.Slider fillbar;

    void Start()
    {
        Setup();
    }

    protected virtual void Setup()
    {
        
    }

    public void UpdateFill()
    {
        fillbar.value = GetFillAmount();
    }

    private float GetFillAmount()
    {
        // Plain float division: 30 out of 120 gives 0.25, and a MaxValue of 0 yields infinity or
        // NaN rather than an exception.
        return CurrentValue / MaxValue;
    }

    void Update()
    {
        UpdateFillBar();
    }

    protected virtual void UpdateFillBar()
    {

    }
}
