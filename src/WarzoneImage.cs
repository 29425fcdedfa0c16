/*
 * An Image subclass with no added members, usable as its own type.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarzoneImage : Image
{

}
