/*
 * Turns a mission's reward ids into one combined luckyBoxInfo. GetBoxContentForRewards adds sc and
 * hc rewards directly and queues card and box rewards as RewardCollectElement entries. If any were
 * queued, Co_CollectAndMergeBackendRewards handles them one at a time, waits for each backend or
 * lucky box callback, and merges each result into the same luckyBoxInfo. The caller's callback
 * then gets that object with the directly granted sc and hc totals. The queue lives on the
 * instance and is created on first use.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class SinglePlayerMissionReward
{
    private enum RewardCollectType { CollectCard, CollectBox }

    /// <summary>
    /// Card entries carry MissionId and PointAmount with an empty BoxId and SlotType None. Box
    /// entries carry BoxId and BoxSlotType with an empty MissionId and PointAmount -1.
    /// </summary>
    private struct RewardCollectElement
    {
        public RewardCollectType RewardType; public string MissionId; public int PointAmount; public string BoxId; public LuckyBox.SlotType BoxSlotType;
    }
    
    private Queue<RewardCollectElement> RewardsToCollectFromBackend; 

    // Returns a luckyBoxInfo object with all rewards separated by reward types:
    // luckyBoxInfo.cards: All card rewards (Including cards from boxes)
    // luckyBoxInfo.sc: All sc rewards (Including sc from boxes)
    // luckyBoxInfo.hc: All hc rewards (Including hc from boxes)
    // luckyBoxInfo.luckyBoxName: Name of the last lucky box
    public IEnumerator GetBoxContentForRewards(Dictionary<string,int> rewards, string missionId, Action<luckyBoxInfo,int,int> callback) {
        
        Dictionary<string,rewardData> rewardDictionary = GlobalAppData.instance.rewardDictionary;
        luckyBoxInfo resultBoxInfo = LuckyBoxProvider.GetEmptyBoxInfo();
        int resultExtraSC = 0;
        int resultExtraHC = 0;
        bool waitingForBackendRewards = false;

        // Keys missing from the reward dictionary are skipped without a message, and reward types
        // other than the five listed are ignored.
        foreach (string rewardKey in rewards.Keys) {
            if (rewardDictionary.ContainsKey(rewardKey)) {
                rewardData reward = rewardDictionary[rewardKey];
                
                switch (reward.type) {
                    // Currency is added both to the box info and to the extra totals. The extra
                    // values therefore count only direct grants and not currency found inside
                    // boxes.
                    case "sc": resultBoxInfo.sc += reward.amount; resultExtraSC += reward.amount; break;
                    case "hc": resultBoxInfo.hc += reward.amount; resultExtraHC += reward.amount; break;
                    
                    case "card": waitingForBackendRewards = true;
                        // Only card rewards use the value stored under the key in the rewards
                        // argument, sending it as mission points.
                        AddCollectCardRewardElement(missionId, rewards[rewardKey]);
                        break;
                    
                    case "lb": waitingForBackendRewards = true;
                        AddCollectBoxRewardElement(reward.itemID, LuckyBox.SlotType.Common);
                        break;

                    case "plb": waitingForBackendRewards = true;
                        AddCollectBoxRewardElement(reward.itemID, LuckyBox.SlotType.Predefined);
                        break;
                }
            }
        }

        if (waitingForBackendRewards) {
            // Yielding the nested enumerator makes this coroutine wait until every queued reward
            // has been merged.
            yield return Co_CollectAndMergeBackendRewards(resultBoxInfo);
        }

        // Waits one more frame before handing the results to the callback.
        yield return null;
        callback.Invoke(resultBoxInfo, resultExtraSC, resultExtraHC);
    }

    private IEnumerator Co_CollectAndMergeBackendRewards(luckyBoxInfo resultBoxInfo) {
        bool currentlyCollecting = false;

        if (RewardsToCollectFromBackend == null || RewardsToCollectFromBackend.Count == 0) {
            Debug.LogError("SinglePlayerMissionReward: Started collecting backend rewards but none were defined!");
            yield return null;
            yield break;
        }

        // The loop keeps going while entries remain or a request is outstanding, so requests run
        // strictly one after another. For example, with two boxes queued, the second is only
        // opened after the first box's callback clears currentlyCollecting.
        while (RewardsToCollectFromBackend.Count > 0 || currentlyCollecting) {
            
            if (currentlyCollecting) {
                yield return null;
                continue;
            }
            currentlyCollecting = true;
            
            RewardCollectElement rewardElement = RewardsToCollectFromBackend.Dequeue();
            switch (rewardElement.RewardType) {
                case RewardCollectType.CollectCard:
                    CollectCardRewardForMissionPoints(rewardElement.MissionId, rewardElement.PointAmount, (cardRewards) => {
                        AddCardsToBoxInfo(cardRewards, resultBoxInfo);
                        currentlyCollecting = false;
                    });
                    break;

                case RewardCollectType.CollectBox:
                    OpenLuckyBox(rewardElement.BoxId, rewardElement.BoxSlotType, (receivedBoxInfo) => {
                        MergeBoxInfos(receivedBoxInfo, resultBoxInfo);   
                        currentlyCollecting = false;
                    });
                    break;

                default:
                    Debug.LogError("SinglePlayerMissionReward: Unhandled RewardCollectType: " + rewardElement.RewardType + "! Skipping element.");
                    break;
            }
            
        }
    }

    private void CollectCardRewardForMissionPoints(string missionId, int rewardPoints, Action<Dictionary<string, CardCollectionInfo>> successCallback) {
        BackendManager.Instance.CollectCardRewardsForMissionPoints(missionId, rewardPoints, 
        (result) => {
            successCallback.Invoke(result);
        });
    }

    /// <summary>
    /// Currency is summed and cards are appended through a new array. A null box is only logged,
    /// and the caller still clears its waiting flag.
    /// </summary>
    private void MergeBoxInfos(luckyBoxInfo receivedBoxInfo, luckyBoxInfo resultBoxInfo) {
        if (receivedBoxInfo != null) {
            resultBoxInfo.sc += receivedBoxInfo.sc;
            resultBoxInfo.hc += receivedBoxInfo.hc;

            List<luckyBoxCardInfo> allCardInfos = new List<luckyBoxCardInfo>(resultBoxInfo.cards);
            foreach (luckyBoxCardInfo cardInfo in receivedBoxInfo.cards) {
                allCardInfos.Add(cardInfo);
            }
            resultBoxInfo.cards = allCardInfos.ToArray();
            resultBoxInfo.luckyBoxName = receivedBoxInfo.luckyBoxName;
        }else {
            Debug.LogError("Received empty box info!");
        }
    }

    /// <summary>
    /// Each entry becomes a card whose id is uniqueID and whose amount is the entry's owned value.
    /// </summary>
    private void AddCardsToBoxInfo(Dictionary<string,CardCollectionInfo> cardRewards, luckyBoxInfo resultBoxInfo) {
        List<luckyBoxCardInfo> resultCards = new List<luckyBoxCardInfo>(resultBoxInfo.cards);
        
        foreach(string key in cardRewards.Keys) {
            luckyBoxCardInfo newBoxInfo = new luckyBoxCardInfo();

            newBoxInfo.id = cardRewards[key].uniqueID;
            newBoxInfo.amount = cardRewards[key].owned;
            resultCards.Add(newBoxInfo);
        }

        resultBoxInfo.cards = resultCards.ToArray();
    }

    private void OpenLuckyBox(string id, LuckyBox.SlotType type, Action<luckyBoxInfo> callback) {
        BackendManager backendManager = GlobalAppData.instance.GetBackendManager();
        LuckyBoxProvider.Instance.OpenLuckyBox(backendManager, type, id, 0, 0, delegate(luckyBoxInfo boxData) {
            callback.Invoke(boxData);
        });
    }

    private void AddCollectBoxRewardElement(string boxId, LuckyBox.SlotType type) {
        AddRewardCollectElementToList(RewardCollectType.CollectBox, boxId, string.Empty, -1, type);
    }

    private void AddCollectCardRewardElement(string missionId, int points) {
        AddRewardCollectElementToList(RewardCollectType.CollectCard, string.Empty, missionId, points, LuckyBox.SlotType.None);
    }

    /// <summary>
    /// Unused fields are filled with the placeholders the two wrappers pass, so every element has
    /// all five fields set.
    /// </summary>
    private void AddRewardCollectElementToList(RewardCollectType rewardType, string boxId, string missionId, int points, LuckyBox.SlotType boxType) {
        if (RewardsToCollectFromBackend == null) {
            RewardsToCollectFromBackend = new Queue<RewardCollectElement>();
        }

        RewardCollectElement newElement = new RewardCollectElement {RewardType = rewardType, BoxId = boxId, BoxSlotType = boxType, MissionId = missionId, PointAmount = points};
        RewardsToCollectFromBackend.Enqueue(newElement);
    }
}
