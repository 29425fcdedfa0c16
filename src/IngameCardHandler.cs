/*
 * Drives one in-game card widget: SetupForData takes a CardSetupInfo and shows one attack-type
 * icon, the cost, the unit sprite and an optional overlay, then resets selection and the cooldown
 * blocker. Energy updates run through SetOverlayFillByEnergyAmount into SetCooldownOverlayFill,
 * which toggles the ready highlight only when availability flips. A card set to follow the last
 * played entity subscribes to the local player's change event. Each change rebuilds the config and
 * reruns SetupForData on the same widget, so setup is written to be repeatable.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Warzone.Systems;

public class IngameCardHandler : MonoBehaviour {
    public bool CurrentCardSelectState{ get; set; }

    public Image Img_AttackTypeBuilding;
    public Image Img_AttackTypeGround;
    public Image Img_AttackTypeAir;
    public Image Img_AttackTypeAirAndGround;
    public Image CardIconBase;
    public Image Img_Overlay;
    public Image CardReadyIconOverlay;
    public Image CardIconBlocker;
    public Animator SelectionAnimator;
    public GameObject ReadyHighlight;
    public Text CardCosts;
    [System.Serializable]
    public struct OverlayTypeSpriteIdMapping  {
        public CardOverlayType Type;
        public string SpriteId;
    }
    public List<OverlayTypeSpriteIdMapping> OverlaySpriteIds;

    // needed information for setup of interface
    private CardSetupInfo CardSetupInfo;
    // current state
    private bool Selected;

    /// <summary>
    /// Edge flag for SetCooldownOverlayFill; because it starts false, the first fill of 0 turns the
    /// ready highlight on.
    /// </summary>
    private bool EnoughEnergyToUse = false;

    /// <summary>
    /// Set in SetupForData to whether a config exists; while it is false,
    /// SetOverlayFillByEnergyAmount keeps the blocker fill at 0.
    /// </summary>
    private bool AllowedToPlay = false;

    private EntityConfig CurrentConfig{
        get { return CardSetupInfo.Config; }
    }

    public void SetupForData(CardSetupInfo setupInfo) {
        CardSetupInfo = setupInfo;
        Img_AttackTypeBuilding.gameObject.SetActive(false);
        Img_AttackTypeGround.gameObject.SetActive(false);
        Img_AttackTypeAir.gameObject.SetActive(false);
        Img_AttackTypeAirAndGround.gameObject.SetActive(false);

        // At most one attack icon ends up active. The flags are checked in order: Air and Ground
        // together, then Ground, then Air. A target set with neither flag falls to the building
        // icon. With no config or no weapons, all four icons stay hidden.
        if (CurrentConfig != null && CurrentConfig.WeaponConfigs != null && CurrentConfig.WeaponConfigs.Count > 0) {
            WeaponConfig primWeaponConfig = CurrentConfig.WeaponConfigs[WeaponType.Primary];
            AttackIconType iconToShow = AttackIconType.Building;
            if (primWeaponConfig.AttackTargetTypes.HasFlag(UnitType.Air) && primWeaponConfig.AttackTargetTypes.HasFlag(UnitType.Ground))
                iconToShow = AttackIconType.AirAndGround;
            else if (primWeaponConfig.AttackTargetTypes.HasFlag(UnitType.Ground))
                iconToShow = AttackIconType.Ground;
            else if (primWeaponConfig.AttackTargetTypes.HasFlag(UnitType.Air))
                iconToShow = AttackIconType.Air;

            switch(iconToShow)
            {
                case AttackIconType.AirAndGround:
                    Img_AttackTypeAirAndGround.gameObject.SetActive(true);
                    break;

                case AttackIconType.Ground:
                    Img_AttackTypeGround.gameObject.SetActive(true);
                    break;

                case AttackIconType.Air:
                    Img_AttackTypeAir.gameObject.SetActive(true);
                    break;

                default:
                    Img_AttackTypeBuilding.gameObject.SetActive(true);
                    break;
            }
        }

        SetSelectState(false);

        // Shows "?" when there is no config; otherwise it shows the setup info's total cost.
        string costsStr = "?";
        if (CurrentConfig != null) {
            costsStr = CardSetupInfo.TotalCost.ToString();
        }
        CardCosts.text = costsStr;

        // and set some sprites without own animations
        if (CurrentConfig != null) {
            // Expects the unit id to be a key in the units dictionary; the skin picked by
            // SkinIndex yields one sprite, shared by the base icon and the ready overlay.
            unitData newData = GlobalAppData.instance.unitsDictionary[CurrentConfig.UniqueID];
            Sprite spr = GlobalAppData.instance.GetUnitIcon(newData.GetSkinForIndex(CurrentConfig.SkinIndex), false);
            CardIconBase.sprite = spr;
            CardReadyIconOverlay.sprite = spr;
        }

        // setup the overlay
        SetOverlay(setupInfo.OverlayType);

        AllowedToPlay = CurrentConfig != null;

        // Resetting the fill to 0 marks the card as usable until the next energy update sets the
        // real value.
        SetCooldownOverlayFill(0);

        //Subscribe for changes in last played entity and unsubscribe after. It is implemented like that because one card handler object is used for multiple config
        Level.Instance.LocalPlayer.OnLastPlayedEntityChanged -= HandleLastPlayedEntityChanged;
        if (CardSetupInfo.UpdateWithLastEntity) {
            Level.Instance.LocalPlayer.OnLastPlayedEntityChanged += HandleLastPlayedEntityChanged;
        }
    }

    /// <summary>
    /// Replaces only the config inside the stored setup info, keeping its other fields, then redoes
    /// the whole setup; because the follow flag is still set, the handler re-subscribes.
    /// </summary>
    void HandleLastPlayedEntityChanged(EntityConfig newConfig){
        CardSetupInfo.Config = EntityConfig.GetConfigForUnitId(newConfig.UniqueID, 1, newConfig.SkinIndex);
        SetupForData(CardSetupInfo);
    }

    private void SetOverlay(CardOverlayType overlayType) {
        bool overlayActiveState = false;
        string overlayIconId = string.Empty;
        // None hides the overlay. DimensionalMirror shows the empty-mirror sprite without a config
        // and the filled one with a config. Any other type logs a warning and hides the overlay.
        switch(overlayType) {
            case CardOverlayType.None:
            break;

            case CardOverlayType.DimensionalMirror:
            overlayActiveState = true;
            overlayIconId = GetOverlaySpriteIdForType(CardOverlayType.EmptyDimensionalMirror);
            // special case for dimensional mirror: if content is available the store empty dimension mirror needs to get activated
            if (CurrentConfig != null) {
                overlayIconId = GetOverlaySpriteIdForType(CardOverlayType.DimensionalMirror);
            }
            break;

            default:
            Debug.LogWarning("IngameCardHandler: Unhandled CardOverlayType: "+overlayType);
            break;
        }

        // A missing mapping yields a null id, so the previous sprite is kept while the overlay
        // still turns on.
        if (overlayActiveState && !string.IsNullOrEmpty(overlayIconId)) {
            Img_Overlay.sprite = GlobalAppData.instance.GetUnitIcon(overlayIconId, false);
        }

        Img_Overlay.gameObject.SetActive(overlayActiveState);
    }

    string GetOverlaySpriteIdForType(CardOverlayType overlayType) {
        // List.Find on a struct list returns a default entry when nothing matches, so SpriteId
        // comes back null instead of throwing.
        OverlayTypeSpriteIdMapping entry = OverlaySpriteIds.Find((x) => x.Type == overlayType);
        return entry.SpriteId;
    }

    public void SetOverlayFillByEnergyAmount(float energy) {
        float fillValue = 0;
        if (AllowedToPlay) {
            // Fraction of the cost still missing: energy 3 against cost 4 gives 0.25. Energy at or
            // above cost gives 0 or less, which clamps to 0 and means ready.
            fillValue = 1 - (float)energy / CardSetupInfo.TotalCost;
            fillValue = Mathf.Clamp(fillValue, 0, 1);
        }

        SetCooldownOverlayFill(fillValue);
    }

    private void SetCooldownOverlayFill(float fillValue) {
        CardIconBlocker.fillAmount = fillValue;

        // update card highlight for usability state
        if (fillValue <= 0 && !EnoughEnergyToUse) {
            HandleCardNowAvailable();
            EnoughEnergyToUse = true;
        } else if (fillValue > 0 && EnoughEnergyToUse) {
            HandleCardNoLongerAvailable();
            EnoughEnergyToUse = false;
        }
    }

    void HandleCardNoLongerAvailable() {
        if (ReadyHighlight != null) {
            ReadyHighlight.SetActive(false);
        }
    }
    void HandleCardNowAvailable() {
        if (ReadyHighlight != null) {
            ReadyHighlight.SetActive(true);
        }
    }

    public void SetSelectState(bool newState) {
        // The animator bool is written only when the state changes; on a fresh card the property
        // is already false, so SetSelectState(false) leaves the animator untouched.
        if (CurrentCardSelectState != newState) {
            SelectionAnimator.SetBool("Selected", newState);
        }

        CurrentCardSelectState = newState;
    }
}
