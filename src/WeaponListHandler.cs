/*
 * Drives the weapon screens and weapon draws: it fills Hashtable parameter sets for the popup
 * manager and turns weapon points or fortune draws into weapon levels saved in GameSave. Normal
 * draws pick weapons with a saved seed that advances each draw, while fortune draws raise one of
 * the lowest-level weapons by one. After a batch of draws the collection level is raised to the
 * lowest weapon level, which refreshes hero damage. Weapon ids are scanned as 1 through the
 * WeaponDataDic count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evmevan;
using CalviNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponListHandler : MonoBehaviour {

  [SerializeField] Camera mainCamera;
  [SerializeField] SpriteReference weaponSprites;
  public static WeaponListHandler Instance;
  public const string weaponKey = "icon_hero_weapon_";

  public Camera MainCamera {
    get { return mainCamera; }
  }

  public string WeaponKey {
    get { return weaponKey; }
  }

  void Awake() {
    Instance = this;
  }

  void Start() {
    if (DataCenter.Instance.WeaponPoint > 0) {
      // Mark the weapon option on main UI if there is still weapon point left
      SceneInstance<MainUIController>.Instance.ShowWeaponButton();
    }
  }

  public void ShowWeaponListPopup() {
    // Preset the selected weapon detail to the first hero
    HeroPassiveSkillTableView.SelectedHeroId = -1;
    // The header describes the hero in order slot 1, while weaponDesc below reads weapon id 1's
    // saved level and modifier.
    Hero hero = DataCenter.Instance.GetHeroByOrder(1);
    Hashtable componentList = new Hashtable ();
    componentList[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab (PopupPrefab.HeroDetailPopup);
    componentList["title"] = Language.Get("txt_ally_weapon", "Game");
    componentList["name"] = Language.Get(hero.Data.Name, "Master");
    componentList["lv"] = string.Format(Language.Get("txt_level", "Game") + ". <#1A89FF>{0}</color>", hero.Level);
    componentList["dps"] = string.Format(Language.Get("txt_dps_colon", "Game") + ". <#e17b28>{0}</color>", hero.Damage.ToDecimalDisplay());
    componentList["description"] = Language.Get(hero.Data.Description, "Master");
    componentList["id"] = -1;
    componentList["prefab"] = hero.Data.PrefabName;
    componentList["isUnlocked"] = hero.Level > 0;
    componentList["icon"] = hero.Data.DetailIcon;
    componentList["WeaponPage"] = true;
    componentList["weaponDesc"] = String.Format(Language.Get("txt_weapon_level", "Game"),
                                                GameSave.GetWeaponLevel(1),
                                                GameSave.GetWeaponModifier(1).ToPercentage());
    componentList["upgradeDescription"] = String.Format(Language.Get("txt_weapon_upgrade_desc", "Game"));
    // Bonus shown for the next collection level: at collection level 2 this is (1 + 2) * 5 = 15,
    // shown beside level 3.
    float modifier =  (1 + GameSave.WeaponCollectionLevel) * 5;
    componentList["upgradeInfo"] = String.Format(Language.Get("txt_weapon_upgrade_info", "Game"),
                                                 GameSave.WeaponCollectionLevel + 1,
                                                 modifier.ToPercentage());
    componentList["setProgress"] = String.Format(Language.Get("txt_weapon_full_sets", "Game"), "<color=#e17b28>" + GetUnlockedWeaponCount() + "/20</color>");
    SceneInstance<PopupManager>.Instance.ShowPopup(componentList);
  }

  /// <summary>
  /// The same id indexes both dictionaries, so a weapon id missing from HeroDataDic throws. The
  /// modifier shown is level times the weapon's base modifier, which is the value UpgradeWeapon
  /// saves.
  /// </summary>
  public void ShowWeaponDetail(int weaponId) {
    WeaponData weaponData = DataCenter.WeaponDataDic[weaponId];
    HeroData heroData = DataCenter.HeroDataDic[weaponId];
    Hashtable componentList = new Hashtable();
    componentList[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.WeaponDetailPopup);
    componentList["weaponLevel"] = GameSave.GetWeaponLevel(weaponId);
    componentList["damageModifier"] = (GameSave.GetWeaponLevel(weaponId) * weaponData.Modifier).ToPercentage();
    componentList["heroName"] = Language.Get(heroData.Name, "Master");
    componentList["iconId"] = weaponData.Icon;
    componentList["id"] = weaponData.Id;

    SceneInstance<PopupManager>.Instance.ShowPopup(componentList);
  }

  /// <summary>
  /// normalWeapon is added to the point balance first, and the draw then spends up to the draw
  /// limit of the whole balance, not only the points just granted. Duplicates are tallied so the
  /// chest shows one item per distinct weapon: draws A, B, A become A with 2 and B with 1.
  /// </summary>
  public void OpenWeaponChest(int normalWeapon, int fortuneWeapon, string chestType) {
    List<WeaponData> weaponGacha = new List<WeaponData>();
    Dictionary<WeaponData, int> itemResults = new Dictionary<WeaponData, int>();

    if (normalWeapon > 0) {
      DataCenter.Instance.GainWeaponPoint(normalWeapon);
      DrawWeapon (ref weaponGacha);
    }

    if (fortuneWeapon > 0) {
      DrawFortuneWeapon(fortuneWeapon, ref weaponGacha);
    }
    
    for (int i = 0; i < weaponGacha.Count; i++) {
      if (!itemResults.ContainsKey (weaponGacha [i])) {
        itemResults.Add (weaponGacha [i], 1);
      } else {
        itemResults [weaponGacha [i]] += 1;
      }
    }

    List<ChestItem> chestItems = new List<ChestItem> ();
    foreach (KeyValuePair<WeaponData, int> item in itemResults) {
      chestItems.Add (new ChestItem (weaponSprites.GetSpriteByName(weaponKey + item.Key.Icon), item.Value));
    }

    Hashtable componentList = new Hashtable ();
    componentList[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab (PopupPrefab.ChestPopup);
    componentList["items"] = chestItems;
    componentList ["chestType"] = chestType;
    SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow (componentList);
  }

  /// <summary>
  /// Same drawing as the chest path, but no popup is shown and no result list is returned.
  /// </summary>
  public void DrawWeapon(int number) {
    List<WeaponData> weaponGacha = new List<WeaponData>();
    DataCenter.Instance.GainWeaponPoint(number);
    DrawWeapon(ref weaponGacha);
  }
  
  private void DrawWeapon(ref List<WeaponData> weapons) {
    List<ProbabilitySet> weaponProbabilitySets = new List<WeaponData>(DataCenter.WeaponDataDic.Values).ConvertAll((data) => { return data as ProbabilitySet; });
    Dictionary<int, int> drawResult = new Dictionary<int, int>();
    
    int numberOfDraw;
    // Draws are capped at the limit: with 15 points and a limit of 10, ten draws run and five
    // points remain after the deduction below.
    if (DataCenter.Instance.WeaponPoint > GameSetting.WeaponDrawLimit) {
      numberOfDraw = GameSetting.WeaponDrawLimit;
    } else {
      numberOfDraw = DataCenter.Instance.WeaponPoint;
    }
    for (int i = 0; i < numberOfDraw; i++) {
      if (DataCenter.WeaponDataDic.Count > 0) {
        // The same seed gives the same weapon, and the seed advances every iteration, even with an
        // empty table, so successive draws get successive seeds.
        int drawResultKey = Calculation.GetRandomIdInSet(weaponProbabilitySets, GameSave.WeaponRandomSeed);
        if (!drawResult.ContainsKey(drawResultKey)) {
          drawResult.Add(drawResultKey, 1);    
        } else {
          drawResult[drawResultKey] += 1;
        }
        weapons.Add(DataCenter.WeaponDataDic[drawResultKey]);
      }
      GameSave.WeaponRandomSeed += 1; // randomness should be predictable
    }

    // Levels are applied once per distinct weapon: drawing weapon 4 three times from level 2 saves
    // level 5 in one call.
    foreach (KeyValuePair<int, int> result in drawResult) {
      int previousLevel = GameSave.GetWeaponLevel(result.Key);
      int newLevel = previousLevel + result.Value;
      UpgradeWeapon(result.Key, newLevel);
    }

    UpdateWeaponCollectionLevel();
    // The deduction is numberOfDraw whatever was drawn, passed as a negative gain.
    SceneInstance<ActionController>.Instance.GainWeaponPoints(-numberOfDraw);
  }
  
  public void DrawFortuneWeapon(int numberOfDraw, ref List<WeaponData> weapons) {
    for (int i = 0; i < numberOfDraw; i++) {
      WeaponData weaponData = GetFortuneWeapon();
      if (weaponData != null) {
        weapons.Add(weaponData);
      }
    }

    UpdateWeaponCollectionLevel();
  }

  public void DrawFortuneWeapon(int numberOfDraw) {
    for (int i = 0; i < numberOfDraw; i++) {
      GetFortuneWeapon();
    }

    UpdateWeaponCollectionLevel();
  }
  
  /// <summary>
  /// Picks only among weapons at the current lowest level and raises the chosen one by one: with
  /// levels 2, 3, 2 for weapons 1 to 3, weapon 1 or 3 reaches 3. No seed is passed here, unlike
  /// DrawWeapon.
  /// </summary>
  private WeaponData GetFortuneWeapon() {
    if (DataCenter.WeaponDataDic.Count > 0) {
      int lowestLevel = GetLowestWeaponLevel();
      int drawResultKey = Calculation.GetRandomIdInSet(GetWeaponsProbabilityWithLevel(lowestLevel));
      int newLevel = lowestLevel + 1;
      UpgradeWeapon(drawResultKey, newLevel);
      return DataCenter.WeaponDataDic[drawResultKey];
    }

    return null;
  }
  
  /// <summary>
  /// The level is overwritten, so callers pass the final level; the saved modifier is base times
  /// level, e.g. 0.05 at level 4 gives 0.2.
  /// </summary>
  private void UpgradeWeapon(int id, int level) {
    float modifier = DataCenter.WeaponDataDic[id].Modifier;
    GameSave.SetWeaponLevel(id, level);
    GameSave.SetWeaponModifier(id, modifier * level);
    DataCenter.Instance.HeroWeaponLevelUp(id);
  }
  
  /// <summary>
  /// The early exit holds because the collection level is only ever set to a value this method
  /// returned, and weapon levels here only rise, so no weapon sits below it.
  /// </summary>
  private int GetLowestWeaponLevel() {
    int currentLowestLevel = GameSave.GetWeaponLevel(1);
    for (int i = 1; i <= DataCenter.WeaponDataDic.Count; i++) { // check lowest level among all weapons
      if (GameSave.GetWeaponLevel(i) < currentLowestLevel) {
        currentLowestLevel = GameSave.GetWeaponLevel(i);
      }

      if (currentLowestLevel <= GameSave.WeaponCollectionLevel) { // no other weapon's level could be lower than WeaponCollectionLevel
        break;
      }
    }

    return currentLowestLevel;
  }
  
  /// <summary>
  /// Called with the lowest level, which is always some scanned weapon's level, so the list is not
  /// empty while ids run from 1 to the count.
  /// </summary>
  private List<ProbabilitySet> GetWeaponsProbabilityWithLevel(int level) {
    List<ProbabilitySet> weaponProbabilitySets = new List<ProbabilitySet>();
    for (int i = 1; i <= DataCenter.WeaponDataDic.Count; i++) {
      if (GameSave.GetWeaponLevel(i) == level) {
        weaponProbabilitySets.Add(DataCenter.WeaponDataDic[i]);
      }
    }

    return weaponProbabilitySets;
  }
  
  /// <summary>
  /// Only raises the collection level, and only then asks DataCenter to recompute all hero damage.
  /// </summary>
  private void UpdateWeaponCollectionLevel() {
    int currentLowestLevel = GetLowestWeaponLevel();
    if (currentLowestLevel > GameSave.WeaponCollectionLevel) {
      GameSave.WeaponCollectionLevel = currentLowestLevel;
      DataCenter.Instance.UpdateAllHeroDamage();
    }
  }

  public void ShowSpinPopup() {
    // Skips queueing while a spin popup is already waiting, so repeated taps do not stack popups.
    if (!QueueSystem.ExistenceInQueue(typeof(WeaponSpinPopup))) {
      Hashtable hashTable = new Hashtable();
      hashTable[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.WeaponSpinPopup);
      SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(hashTable, SceneInstance<SpinResultHandler>.Instance.SpinAnimationContainer);
    }
  }

  int GetUnlockedWeaponCount() {
    int unlockedWeaponCount = 0;
    for (int i = 1; i <= DataCenter.WeaponDataDic.Count; i++) {
      if (GameSave.GetWeaponLevel(i) > 0) {
        unlockedWeaponCount++;
      }
    }

    return unlockedWeaponCount;
  }

}
