/*
 * Holds a name and a sprite icon for showing a reward.
 */
using UnityEngine;

public class RewardUIConfig
{
    public string name;
    public Sprite icon;
}
