/*
 * Result of collecting a lucky box; Type tells whether BoxItem or LBUnlockInfo carries the reward,
 * and BoxSlot holds the slot number.
 */
using UnityEngine;

public class CollectLuckyBoxResultData
{
    public RewardType Type;
    public int BoxSlot;
    public LuckyBoxUnlockInfo LBUnlockInfo;
    public Box BoxItem;

    public enum RewardType
    {
        CoinBox,
        UnlockableLuckyBoxInfo
    }

    public class Box
    {
        public Box () {}
        public string boxID { get; set; }
    }
}
