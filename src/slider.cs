/*
 * Forwards every slider value change to SetSwarmScale, which clamps the value to 0.8–1.2 before
 * scaling the swarm.
 */
using UnityEngine;
using UnityEngine.UI;

public class slider : MonoBehaviour
{
    public dave_swarm_manager sm;

    public Slider theSlider;

    public void Start()
    {
        theSlider.onValueChanged.AddListener(delegate { ValueChangeCheck(); });
    }

    public void ValueChangeCheck()
    {
        sm.SetSwarmScale(theSlider.value);
    }
}
