using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_5_6_OR_NEWER
using UnityEngine.SceneManagement;
#endif

public class LuckyBoxLootDisplayHandler : MonoBehaviour 
{
    [Serializable]
    public class BoxToEmblemMaterialExchangerMapping
    {
        public string BoxId;
        public MaterialTextureExchanger Exchanger;
    }
    System.Action callback;
    System.Action uiCallback;
    luckyBoxInfo data;
    [SerializeField] GameObject [] luckyBoxPrefabs;
    [SerializeField] GameObject cardPrefab;
    [SerializeField] LootBoxCardHandler scCard;
    [SerializeField] LootBoxCardHandler hcCard;
    [SerializeField] Transform cardHolder;
    [SerializeField] LootBoxCardHandler [] cardOverviewCards;
    [SerializeField] GameObject cardOverview;
    [SerializeField] GameObject cardOverviewSCDisplay;
    [SerializeField] GameObject cardOverviewHCDisplay;
    [SerializeField] GameObject newCardDisplay;
    [SerializeField] Text cardOverviewSCTF;
    [SerializeField] Text cardOverviewHCTF;
    [SerializeField] Animator boxAnimator;
    [SerializeField] Animator cardAnimator;
    [SerializeField] Material CardFrontMaterial;

    [SerializeField] GameObject UIOverlay;

    [SerializeField] GameObject UIItemField;
    [SerializeField] Text boxNameTF;
    [SerializeField] Text nameTF;
    [SerializeField] Text amountTF;
    [SerializeField] AudioSource normalCardSound;
    [SerializeField] AudioSource rareCardSound;
    [SerializeField] AudioSource boxSound;
    [SerializeField] AudioSource overviewSound;
    [SerializeField] LocalisationEntry bonus;
    [SerializeField] Text bonusTF;
    [SerializeField] CardUpgradeDisplay upgradeData;

    int counter;

    Animator luckyBoxAnimator;
    bool showedHC;
    bool showedAnything;
    bool overviewShowing;
    bool blockInput;
    LootBoxCardHandler [] cardsToDisplay;

    public void Initialise(luckyBoxInfo data, System.Action callback)
    {
        this.data = data;
        this.callback = callback;

        ActivateLuckyBox(data.luckyBoxName);
        SetEmblemForBoxId(data.luckyBoxName);
        UIOverlay.SetActive(true);
        UIItemField.gameObject.SetActive(false);
        Sprite iconSC = GlobalAppData.instance.GetUnitIcon("coins_card", false);
        CardFrontMaterial.SetTexture("_MainTex", iconSC.texture);
        boxNameTF.text = StringUtility.GetLocalizedString(data.luckyBoxName + "_name");
        counter = 0;

        SetUpCards();

        GameManager.Instance.FireOnMenuLoaded();
    }

    public List<BoxToEmblemMaterialExchangerMapping> BoxEmblemIconExchangers;
    void SetEmblemForBoxId(string luckyBoxName)
    {
        var exchangerInfo = BoxEmblemIconExchangers.Find(x => x.BoxId == luckyBoxName);
        if (exchangerInfo == null)
        {
            return;
        }

        var clanEmblem = ClanData.GetClanEmblem(ClanData.Current.emblemID).texture;
        exchangerInfo.Exchanger.SetMaterialTexture(clanEmblem);
    }

    void ActivateLuckyBox(string id)
    {
        bool activeSet = false;
        foreach(GameObject go in luckyBoxPrefabs)
        {
            if(string.Compare(id, go.name) == 0)
            {
                go.SetActive(true);
                luckyBoxAnimator = go.GetComponent<Animator>();
                boxSound.Play();
                activeSet = true;
            }
            else
            {
                go.SetActive(false);
            }
        }
        // Default to the reward_box
        if(!activeSet)
        {
            foreach (GameObject go in luckyBoxPrefabs)
            {
                if (string.Compare("reward_box", go.name) == 0)
                {
                    go.SetActive(true);
                    luckyBoxAnimator = go.GetComponent<Animator>();
                    boxSound.Play();
                }
                else
                {
                    go.SetActive(false);
                }
            }
        }
    }


    public void ShowCoins()
    {
        if(data.slotType == LuckyBox.SlotType.Credit)
        {
            ShowGems();
            return;
        }
        if (data.sc == 0)
        {
            counter = 0;
            if(cardsToDisplay.Length == 0)
            {
                ShowGems();
            }
            else
            {
                ShowUnit();
            }
        }
        else
        {
            bonusTF.text = data.bonusRate > 0 ? "+" + (data.bonusRate * 100).ToString() + "% " + StringUtility.GetLocalizedString("uiWinStreakBonus") : string.Empty;
            if(!normalCardSound.isPlaying)
                normalCardSound.Play();
            Sprite iconSC = GlobalAppData.instance.GetUnitIcon("coins_card", false);

            scCard.gameObject.SetActive(true);
            scCard.init(iconSC, 0, false);
            scCard.anim.SetTrigger("card_go");
            nameTF.text = StringUtility.GetLocalizedString("sc");
            amountTF.text = "+" + data.sc.ToString(); 
            upgradeData.gameObject.SetActive(false);

            showUnitField();
        }
    }

    public void ShowGems()
    {
        Sprite iconHC = GlobalAppData.instance.GetUnitIcon("gems_card", false);
        hcCard.gameObject.SetActive(true);
        hcCard.init(iconHC, 0, false);
        hcCard.anim.SetTrigger("card_go");
        normalCardSound.Play();
        nameTF.text = StringUtility.GetLocalizedString("hc");
        amountTF.text = "+" + data.hc.ToString();
        upgradeData.gameObject.SetActive(false);

        showUnitField();

    }

    void SetUpCards()
    {
        scCard.gameObject.SetActive(false);
        hcCard.gameObject.SetActive(false);
        showedHC = false;
		cardOverview.gameObject.SetActive(false);
        overviewShowing = false;
        blockInput = false;
        for (int i = 0; i < cardOverviewCards.Length; i++)
        {
            cardOverviewCards[i].gameObject.SetActive(false);
        }
        cardsToDisplay = new LootBoxCardHandler[0];
        if(data.cards != null)
        {
            cardsToDisplay = new LootBoxCardHandler[data.cards.Length];
            for(int i = 0; i < data.cards.Length; i++)
            {
                cardsToDisplay[i] = Instantiate(cardPrefab, cardHolder).GetComponent<LootBoxCardHandler>();

                Sprite icon = GlobalAppData.instance.GetUnitIcon(data.cards[i].id, false);
                int rarity = GlobalAppData.instance.unitsDictionary[data.cards[i].id].rarity;
                cardsToDisplay[i].init(icon, rarity, false);
                cardsToDisplay[i].gameObject.SetActive(false); 
                if(i < cardOverviewCards.Length)
                {
                    UpgradeInformation upgradeInformation = GlobalAppData.instance.GetUpgradeInfo(data.cards[i].id);
                    bool startsOwned = false;
                    if (upgradeInformation != null) {
                        
                        startsOwned = upgradeInformation.cardInfo.level == 1 && (upgradeInformation.cardInfo.owned - data.cards[i].amount == 0);
                    }
                    else {
                        startsOwned = true;
                    }
                    cardOverviewCards[i].init(icon, rarity, startsOwned);
                    cardOverviewCards[i].setAmount(data.cards[i].amount);
                    cardOverviewCards[i].gameObject.SetActive(true);
                }
            }
        }
    }

    void ShowUnit()
    {
        if(luckyBoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("lucky_box_ani_01"))
        {
            if(data.hc > 0 || data.sc > 0)
            {
                luckyBoxAnimator.SetTrigger("lucky_box_now");
                return;
            }
        }

        /////Show HC before SC
        if (data.hc > 0 && !showedHC)
        {
            scCard.anim.SetTrigger("card_die");
            ShowGems();
            if (cardsToDisplay.Length == 0)
            {
                Complete();
                return;
            }
            showedHC = true;
            return;
        }
        if (data.hc == 0)
        {
            scCard.anim.SetTrigger("card_die");
        }

        if (counter < cardsToDisplay.Length)
        {
            luckyBoxAnimator.SetTrigger("lucky_box_now");
            if (counter != 0)
            {
                cardsToDisplay[counter - 1].GetComponent<Animator>().SetTrigger("card_die");
            }
            else if (data.hc > 0 && showedHC)
            {
                hcCard.anim.SetTrigger("card_die");
            }
            cardsToDisplay[counter].gameObject.SetActive(true);
            cardsToDisplay[counter].GetComponent<Animator>().SetTrigger("card_go");
            nameTF.text = StringUtility.GetLocalizedString(data.cards[counter].id + "_name");
            amountTF.text = "+" + data.cards[counter].amount.ToString();

            upgradeData.gameObject.SetActive(true);
            upgradeData.Initialise(data.cards[counter].id);
            showUnitField();

            UpgradeInformation upgradeInformation = GlobalAppData.instance.GetUpgradeInfo(data.cards[counter].id);
            if (upgradeInformation != null)
            {
                newCardDisplay.SetActive(upgradeInformation.cardInfo.level == 1 && (upgradeInformation.cardInfo.owned - data.cards[counter].amount == 0));
            }
            else
            {
                newCardDisplay.SetActive(true);
            }
            

            if (GlobalAppData.instance.unitsDictionary[data.cards[counter].id].rarity == 0)
            {
                normalCardSound.Play();
            }
            else
            {
                rareCardSound.Play();
            }
            counter++;
        }

        else if(cardsToDisplay.Length > 0)
        {
            cardsToDisplay[counter - 1].GetComponent<Animator>().SetTrigger("card_die");
            blockInput = true;
            Invoke("showOverview", 0.5F);
        }
        else
        {
            Complete();
        }
    }

    void showUnitField()
    {
        UIItemField.gameObject.SetActive(true);
    }

    void DestroyOpenCard()
    { 
        amountTF.text = string.Empty;
        nameTF.text = string.Empty;
        UIItemField.gameObject.SetActive(false); 
        bonusTF.text = string.Empty;
        ShowUnit();
    }

    void showOverview()
    {
        PlayOverviewSound();
        blockInput = false;
        for (int i = cardsToDisplay.Length-1; i >=0; i--)
        {
            Destroy(cardsToDisplay[i].gameObject);
        }

        scCard.gameObject.SetActive(false);
        hcCard.gameObject.SetActive(false);

        int creditAmount = data.sc;
        int hcAmount = data.hc;

        if (creditAmount > 0)
        {
            cardOverviewSCDisplay.SetActive(true);
            cardOverviewSCTF.text = "+" + creditAmount.ToString();
        }
        else
        {
            cardOverviewSCDisplay.SetActive(false);
        }

        if (hcAmount > 0)
        {
            cardOverviewHCDisplay.SetActive(true);
            cardOverviewHCTF.text = "+" + hcAmount.ToString();
        }
        else
        {
            cardOverviewHCDisplay.SetActive(false);
        }

        cardOverview.gameObject.SetActive(true);
        overviewShowing = true;
        luckyBoxAnimator.SetTrigger("lucky_box_done");
    }

    void PlayOverviewSound()
    {
        overviewSound.Play();
    }

    void Complete()
    {
        if (callback != null)
            callback();

        UIOverlay.SetActive(false);
    }

    public void OnClick()
    {
        if (blockInput)
            return;

        if (overviewShowing)
        {
            Complete();
        }
        else
        {
            DestroyOpenCard();
        }
    }

}
