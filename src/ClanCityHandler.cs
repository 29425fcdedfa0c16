/*
 * Sets up the clan city scene and publishes itself as the static instance. It enables buildings by
 * population step or clan level and stamps the clan emblem on the level buildings. It opens the
 * clan store, with its marker, only when the store is ready and accessible. It also fires the
 * level-up trigger on its active animators.
 */
using System;
using UnityEngine;

public class ClanCityHandler : MonoBehaviour
{
  public static ClanCityHandler instance;
  [SerializeField]
  private bool useDebug;
  [SerializeField]
  private int fakeLevel;
  [SerializeField]
  [Tooltip("Collection of buildings which are enabled/disabled based on the population of the clan.")]
  private ClanBuilding[] populationBuildings;
  [SerializeField]
  [Tooltip("Collection of buildings which are enabled/disabled based on clan level")]
  private ClanBuilding[] clanLevelBuildings;
  [SerializeField]
  private ClanBuilding clanStoreBuilding;
  [SerializeField]
  private Animator[] levelUpAnimators;

  public void Initialise(System.Action<string> clickFunc, Transform buildingUIRoot, Camera cityCamera)
  {
    ClanCityHandler.instance = this;
    ClanData current = ClanData.Current;
    foreach (ClanBuilding populationBuilding in this.populationBuildings)
    {
      // Population step: the first config's maxPlayers minus 10 is the base. With 20 there, a clan
      // of 20 gets step 1 and a clan of 30 gets step 2; integer division drops partial steps.
      int clanSizePlusTen = GlobalAppData.instance.clanLevelConfigData[0].maxPlayers - 10;
      int currentLevel = (current.maxPlayerCount - clanSizePlusTen) / 10;
      populationBuilding.Initialise(clickFunc, currentLevel);
    }
    foreach (ClanBuilding clanLevelBuilding in this.clanLevelBuildings)
    {
      // useDebug swaps the real clan level for fakeLevel, and the store below uses the same swap.
      clanLevelBuilding.Initialise(clickFunc, this.useDebug ? this.fakeLevel : current.clanLevel);
      clanLevelBuilding.SetClanEmblem(current.emblemID);
    }
    // If any store condition fails, the store building is not initialised, so its active state
    // stays as set in the scene.
    if (!((UnityEngine.Object) this.clanStoreBuilding != (UnityEngine.Object) null) || !current.IsClanStoreReady() || !current.HasAccessToClanStore())
      return;
    this.clanStoreBuilding.Initialise(clickFunc, this.useDebug ? this.fakeLevel : current.clanLevel);
    this.clanStoreBuilding.SpawnUIElement(buildingUIRoot, cityCamera, clickFunc);
  }

  public void triggerClanLevelUpAnimators()
  {
    Animator[] animatorArray = this.levelUpAnimators;
    int index = 0;
    for (int length = animatorArray.Length; index < length; ++index)
    {
      Animator animator = animatorArray[index];
      if ((UnityEngine.Object) animator != (UnityEngine.Object) null && ((Behaviour) animator).isActiveAndEnabled)
        animator.SetTrigger("levelup");
    }
  }
}
