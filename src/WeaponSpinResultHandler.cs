/*
 * Plays the spin reveal: one icon per drawn weapon is spawned at a centre point, faded in and laid
 * out on a ring, while counts per weapon are tallied for the result popup. The button that opens
 * the popup gets its listener only after the animations end, on fade-in for a single weapon or on
 * swirl completion otherwise, and only once per spin. Confirming or spinning again destroys the
 * icons, clears the tally and raises OnCloseResultPopup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Evmevan;
using CalviNor;
using CalviNor.UIAnimation;
using UnityEngine;
using UnityEngine.UI;

public class WeaponSpinResultHandler : SpinResultHandler {

  [SerializeField] GameObject weaponResultCenterPoint;
  [SerializeField] GameObject weaponPrefab;
  [SerializeField] RectTransform resultCanvas;
  [SerializeField] GameObject magicCircle;
  [SerializeField] ParticleSystem burstEffect;
  [SerializeField] Button showResultPopup;

  float radius = 1.75f;

  List<GameObject> weaponResultIcons = new List<GameObject>();
  Dictionary<WeaponData, int> weaponResultData = new Dictionary<WeaponData, int>(); // Contains weapon data and amount received in that spin
  public const string weaponKey = "weapon_spin_";
  SpriteReference sprites;
  bool noSwirlEffect;
  /// <summary>
  /// Stops ShowWeaponResultPopup being added twice, since the static animation events can fire for
  /// every icon.
  /// </summary>
  bool onClickAdded;

  public static WeaponSpinResultHandler Instance {
    get { return instance as WeaponSpinResultHandler; }
  }

  void OnEnable() {
    if (sprites == null) {
      sprites = Resources.Load<SpriteReference>("ImageDic/WeaponImages");
    }
    UITweenResizeAnimation.OnAnimationEnd += OnFadeInCompleted;
    SwirlEffect.OnSwirlComplete += OnSwirlEnd;
  }

  void OnDisable() {
    UITweenResizeAnimation.OnAnimationEnd -= OnFadeInCompleted;
    SwirlEffect.OnSwirlComplete -= OnSwirlEnd;
  }

  public static event MethodVoid OnShowResultPopup;
  public static event MethodVoid OnCloseResultPopup;

  public virtual void ShowLighting() {
    GameObject light = ReuseableObjectManager.Instantiate("Prefab/Effect/SpinEffect/lighting", transform);
    effectList.Add(light);
    light.transform.position = resultIcon.transform.position;
  }

  /// <summary>
  /// Listener and flags are reset first so the previous spin's wiring does not carry over.
  /// </summary>
  public virtual void ShowResult(List<WeaponData> weaponSpinResults) {
    showResultPopup.onClick.RemoveAllListeners();
    onClickAdded = false;
    noSwirlEffect = false;
		effectList.Add(ReuseableObjectManager.Instantiate("Prefab/Effect/SpinEffect/item_effect", resultEffectContainer.transform));
		effectList.Add(ReuseableObjectManager.Instantiate("Prefab/Effect/SpinEffect/itembg_effect", resultEffectContainer.transform));
    weaponResultMenu.SetActive(true);
    
    for (int i = 0; i < weaponSpinResults.Count; i++) {
      WeaponData weaponSpinResult = weaponSpinResults[i];
      GameObject weaponItem = Instantiate(weaponPrefab, weaponResultCenterPoint.transform.position, transform.rotation);
      WeaponDrawIcon drawIcon = weaponItem.GetComponent<WeaponDrawIcon>();
      UITweenResizeAnimation animation = weaponItem.GetComponent<UITweenResizeAnimation>();
      SwirlEffect swirlEffect = weaponItem.GetComponent<SwirlEffect>();
      weaponItem.transform.SetParent(weaponResultCenterPoint.transform, false);
      weaponItem.name = "Weapon" + weaponSpinResult.Id;  // for debug use
      animation.FadeIn();

      // One weapon stays centred without swirl; two sit at slots 1 and 3 of four, 90 and 270
      // degrees; three sit at 0, 120 and 240; four or more put all but the last on a ring of count
      // minus one slots at full radius, and the last does not swirl. For five weapons the first
      // four get 0, 90, 180 and 270.
      switch (weaponSpinResults.Count) {
        case 1:
          swirlEffect.enabled = false;
          noSwirlEffect = true;
          break;
        case 2:
          drawIcon.Swirl = true;
          drawIcon.Distance = radius * 0.8f;
          if(i == 0) {
            drawIcon.Angle = CalculateCirclePosition(1, weaponSpinResults.Count * 2);
          }
          else {
            drawIcon.Angle = CalculateCirclePosition(3, weaponSpinResults.Count * 2);
          }
          break;
        case 3:
          drawIcon.Swirl = true;
          drawIcon.Distance = radius * 0.8f;
          drawIcon.Angle = CalculateCirclePosition(i, weaponSpinResults.Count);
          break;
        default:
          drawIcon.Distance = radius;
          drawIcon.Angle = CalculateCirclePosition(i, weaponSpinResults.Count - 1);

          if (i == weaponSpinResults.Count - 1) {
            swirlEffect.enabled = false;
            drawIcon.Swirl = false;
          }
          else {
            drawIcon.Swirl = true;
          }
          break;
      }
      
      drawIcon.CenterPoint = weaponResultCenterPoint.transform.position;
      drawIcon.Id = weaponSpinResult.Id;

      drawIcon.SetIconImage(sprites.GetSpriteByName(weaponKey + weaponSpinResult.Icon));
      drawIcon.SetWeaponFrame();
      drawIcon.SetSpinIconSize();
      weaponResultIcons.Add(weaponItem);

      // Keyed by the WeaponData object, so repeats of a weapon become one entry with a count.
      if (!weaponResultData.ContainsKey(weaponSpinResult)) {
        weaponResultData.Add(weaponSpinResult, 1);
      } else {
        weaponResultData[weaponSpinResult] += 1;
      }
    }
  }

  /// <summary>
  /// Integer division: seven elements are spaced 51 degrees apart, not 360/7.
  /// </summary>
  float CalculateCirclePosition(int elementNum, int totalElements) {
    if (totalElements == 0) { // Prevent dividing by zero
      totalElements = 1;
    }
    int interval = 360 / totalElements;

    float angle = interval * elementNum;
    return angle;
  }

  public override void Comfirm() {
    for (int i = 0; i < weaponResultIcons.Count; i++) {
      Destroy(weaponResultIcons[i]);  // Prevent centurial objects remaining in the magic circle
    }
    ResetWeaponResultMenu();
    base.Comfirm();
  }

  /// <summary>
  /// The list keeps its entries until ResetWeaponResultMenu, so its Count below still gives the
  /// number of weapons revealed.
  /// </summary>
  public void ShowWeaponResultPopup() {
    magicCircle.SetActive(false);
    for (int i = 0; i < weaponResultIcons.Count; i++) {
      Destroy(weaponResultIcons[i]);  // Prevent centurial objects remaining in the magic circle
    }

    Hashtable parameters = new Hashtable();
    parameters[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.WeaponResultPopup);
    // The popup receives this same dictionary, which ResetWeaponResultMenu later clears.
    parameters["WeaponList"] = weaponResultData;
    parameters[PopupProperty.Description] = String.Format(Language.Get("txt_got_weapons", "Game"), weaponResultIcons.Count);

    // Fewer than one point left tells the popup to show only the single confirm button.
    if (DataCenter.Instance.WeaponPoint < 1) {
      parameters["UpgradesAvailable"] = true;
    } else {
      parameters["UpgradesAvailable"] = false;
    }

    parameters[PopupProperty.ConfirmButton] = new ButtonFormat(Comfirm);
    parameters[PopupProperty.DismissButton] = new ButtonFormat(SpinAgain);
    parameters["DisableWeaponIcon"] = new ButtonFormat(
    SceneInstance<MainUIController>.Instance.HideWeaponButton);
    parameters["SpinAgainText"] = Language.Get("txt_spin_again", "Game") + "\n(" + DataCenter.Instance.WeaponPoint + ")";
    SceneInstance<PopupManager>.Instance.ShowPopup(parameters, resultCanvas);

    if (OnShowResultPopup != null) {
      OnShowResultPopup();
    }
  }

  void SpinAgain() {
    weaponResultMenu.SetActive(false);
    foreach (GameObject effect in effectList) {
      Destroy(effect);
    }
    ResetWeaponResultMenu();
  }

  /// <summary>
  /// Shared by confirm and spin again so the circle reappears and the next ShowResult starts from
  /// an empty list and tally.
  /// </summary>
  void ResetWeaponResultMenu() {
    magicCircle.SetActive(true);
    weaponResultIcons.Clear();
    weaponResultData.Clear();

    if (OnCloseResultPopup != null) {
      OnCloseResultPopup();
    }
  }

  /// <summary>
  /// Plays the burst on the parent and all child particle systems; for a single weapon, which has
  /// no swirl, this is when the popup button gets its listener.
  /// </summary>
  void OnFadeInCompleted() {
    ParticleSystem[] effectParticles = burstEffect.gameObject.GetComponentsInChildren<ParticleSystem>();
    foreach (ParticleSystem effectParticle in effectParticles) {
      effectParticle.Play();
    }
    burstEffect.Play();

    if (noSwirlEffect && !onClickAdded) {
      showResultPopup.onClick.AddListener(ShowWeaponResultPopup);
      onClickAdded = true;
    }
  }

  /// <summary>
  /// For swirling layouts the popup button is wired when a swirl ends instead.
  /// </summary>
  void OnSwirlEnd() {
    if (!noSwirlEffect && !onClickAdded) {
      showResultPopup.onClick.AddListener(ShowWeaponResultPopup);
      onClickAdded = true;
    }
  }
}
