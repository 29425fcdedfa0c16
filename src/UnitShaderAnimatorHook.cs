/*
 * Every frame, packs its team colour, highlight and alpha fields into a UnitColorInfo and hands it
 * to the linked UnitShaderInfoSetter, so any change to these fields reaches the materials on the
 * next frame.
 */
using UnityEngine;

public class UnitShaderAnimatorHook : MonoBehaviour {

    [SerializeField]
    UnitShaderInfoSetter UnitShaderSetter;

    public Color ColorTeam = new Color(1,1,1);
    public Color ColorHighlight = new Color(0,0,0);

    public float HighlightIntensity;
    [Range(0.0f, 1.0f)]  
    public float Alpha = 1.0f;


    void Update()
    {
        UnitColorInfo info = new UnitColorInfo();
        info.TeamColor = ColorTeam;
        info.HighlightColor = ColorHighlight;
        info.HighlightIntensity = HighlightIntensity;
        info.Alpha = Alpha;

        UnitShaderSetter.SetColorInfo(info);
    }
}
