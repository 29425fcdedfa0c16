/*
 * Shows a UI label that follows an entity, with its localized name and an energy cost made of the
 * config's CPCost plus an extra cost. Setup fills the texts and shifts the icons for single-digit
 * costs. It also subscribes to the entity's ghost-remove and instant-destroy events, which destroy
 * the label, and to the level's cards-played event. While CheckForEnoughEnergy is true, Update
 * swaps between two energy icons depending on whether the local player can afford the cost. A zero
 * cost, or the first successful card play, stops that check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Deltation;

public class UnitInfoElementHandler : EntityFollowingUIElement
{
    public Text TxtEnergyCost; 

    public Text TxtUnitname;

    public Vector2 UnitOffset;

    public List<GameObject> EnergyIcons;

    private bool CheckForEnoughEnergy;

    private int ExtraCost;

    public void Setup(Entity targetEntity, int extraCost)
    {
        SetupFollowedEntity(targetEntity);

        this.TargetEntity = targetEntity;
        this.ExtraCost = extraCost;

        TxtEnergyCost.text = EntityCost.ToString();

        TxtUnitname.text = StringUtility.GetLocalizedString(targetEntity.Model.EntityConfig.UniqueID + "_name");

        // A cost under 10 has one digit, so every icon moves 11 units left. A cost of 7 shifts the
        // icons, while 12 does not.
        if (EntityCost < 10)
        {
            EnergyIcons.ForEach((x) =>
            {
                x.transform.localPosition += new Vector3(-11, 0, 0);
            });
        }

        targetEntity.Model.OnGhostRemove += DestroyElement;
        targetEntity.Model.OnInstantDestroy += DestroyElement;

        WorldPosMapper.UnitOffset = UnitOffset;

        // The unaffordable icon is set right away instead of waiting for the first Update; index 0
        // is the affordable icon and index 1 the unaffordable one.
        if (Level.Instance.LocalPlayer.CurrentEnergyPoints < EntityCost)
        {
            EnergyIcons[0].SetActive(false);
            EnergyIcons[1].SetActive(true);
        }

        CheckForEnoughEnergy = true;

        // A zero cost hides every icon and the cost text, and turns the per-frame check off.
        if (EntityCost == 0)
        {
            EnergyIcons.ForEach((x) =>
            {
                x.SetActive(false);
            });

            TxtEnergyCost.gameObject.SetActive(false);

            CheckForEnoughEnergy = false;
        }

        Level.Instance.OnCardsPlayedSuccessfull += CardsPlayedSuccessfull;
    }

    void CardsPlayedSuccessfull(List<string> arg1, int arg2)
    {
        // Unsubscribes itself, so only the first successful card play after Setup turns the check
        // off.
        Level.Instance.OnCardsPlayedSuccessfull -= CardsPlayedSuccessfull;

        CheckForEnoughEnergy = false;
    }

    private int EntityCost
    {
        get
        {
            return TargetEntity.Model.EntityConfig.CPCost + ExtraCost;
        }
    }

    private void DestroyElement(Entity targetEntity)
    {
        // Both events are unsubscribed before the GameObject is destroyed.
        targetEntity.Model.OnGhostRemove -= DestroyElement;
        targetEntity.Model.OnInstantDestroy -= DestroyElement;
        Destroy(gameObject);
    }

    private void Update()
    {
        UpdateUIElementPosition();

        if (!CheckForEnoughEnergy)
            return;

        if (Level.Instance.LocalPlayer.CurrentEnergyPoints < EntityCost)
        {
            EnergyIcons[0].SetActive(false);
            EnergyIcons[1].SetActive(true);
        }
        else
        {
            EnergyIcons[0].SetActive(true);
            EnergyIcons[1].SetActive(false);
        }

    }
}
