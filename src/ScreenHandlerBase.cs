using System;
using UnityEngine;

//Wrapper class for menues. A scene should have on instance of this class activated.
//Handles the buttons and other ui components of a menu.
public class ScreenHandlerBase : MonoBehaviour
{
    /// <summary>
    /// Serialized so each screen's index is set in the inspector and read through Index.
    /// </summary>
    [SerializeField()]
    private int index;
    public int Index
    {
        get { return index; }
    }

    public virtual void Initialise()
    {
        
    }

    public virtual void OnScreenActivate()
    {
    }
}
