/*
 * Shows the weapons won in a spin as a grid of icons labelled with their level before and after,
 * and wires its buttons only when WeaponSpinPopup signals that its intro animation finished. The
 * parameters come from the spin result handler: the weapon tally, whether points ran out, texts
 * and button actions. Close destroys the icons and hides all three buttons, so visibility is
 * decided again on the next intro event.
 */
using System;
using System.Collections.Generic;
using Evmevan;
using CalviNor;
using CalviNor.UIAnimation;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = System.Random;

public class WeaponResultPopup : SimplePopup {

  [SerializeField] GridLayoutGroup weaponIconGroup;
  [SerializeField] GameObject iconPrefab;
  [SerializeField] Button confirmButton;
  [SerializeField] Button spinAgainButton;
  [SerializeField] Text description;
  [SerializeField] Button singleConfirmButton;
  [SerializeField] TextMeshProUGUI spinAgainText;

  public static int SelectedWeaponId = -1;
  
  protected List<int> iconList = new List<int>();
  List<GameObject> iconGoList = new List<GameObject>();
  protected Dictionary<WeaponData, int> weaponResults = new Dictionary<WeaponData, int>();

  const string weaponKey = "weapon_spin_";
  /// <summary>
  /// Shared by every instance and loaded from Resources on the first enable.
  /// </summary>
  public static SpriteReference sprites;
  private bool noMoreWeaponUpgrades;

  protected void OnEnable() {
    if (sprites == null) {
      sprites = Resources.Load<SpriteReference>("ImageDic/WeaponImages");
    }
    WeaponSpinPopup.OnSetInitAnimComplete += OnSetInitAnimComplete;
  }

  protected override void OnDisable() {
    WeaponSpinPopup.OnSetInitAnimComplete -= OnSetInitAnimComplete;
  }

  protected override void InitPopup() {
    weaponResults = (Dictionary<WeaponData, int>)parameters["WeaponList"];
    // True when the spin handler found fewer than one weapon point left, which selects the single
    // confirm layout below.
    noMoreWeaponUpgrades = (bool) parameters["UpgradesAvailable"];
    description.text = (string)parameters[PopupProperty.Description];
    spinAgainText.text = (string) parameters["SpinAgainText"];
    base.InitPopup();
    GenerateWeaponIcon(weaponResults);
  }

  /// <summary>
  /// Its own buttons are set once the spin popup's intro ends (OnSetInitAnimComplete).
  /// </summary>
  protected override void InitButtons() {
  }

  /// <summary>
  /// Wider screens get larger spacing. Icons are deduplicated by Id, so two entries sharing an Id
  /// produce one icon.
  /// </summary>
  protected void GenerateWeaponIcon(Dictionary<WeaponData, int> weaponList) {
    // Adjust the icon spacing if the rotation ring is too close to the screen border
    if (WeaponListHandler.Instance.MainCamera.aspect > 0.7f) {
      weaponIconGroup.spacing = new Vector2(80f, 70f);
    }

    Debug.Log("WeaponList: " + weaponList.Count);
    iconList.Clear();
    foreach (KeyValuePair<WeaponData, int> result in weaponList) {
      Debug.Log("Key: " + result.Key.Id + ", Value: " + result.Value);
      if (!iconList.Contains(result.Key.Id)) {
        Debug.Log("Creating weapon result object");
        GameObject resultItem = Instantiate(iconPrefab, Vector3.zero, Quaternion.identity);
        WeaponDrawIcon drawIcon = resultItem.GetComponent<WeaponDrawIcon>();
        SwirlEffect swirlEffect = resultItem.GetComponent<SwirlEffect>();
        swirlEffect.enabled = false;
        drawIcon.DisableEffects();
        resultItem.transform.SetParent(weaponIconGroup.transform, false);
        resultItem.transform.localScale = new Vector3(1f, 1f, 1f);
        resultItem.name = "Weapon" + result.Key.Id;  // for debug use
        drawIcon.Id = result.Key.Id;
        drawIcon.Type = "weapon";
        drawIcon.SetIconImage(sprites.GetSpriteByName(weaponKey + result.Key.Icon));
        drawIcon.SetWeaponFrame();
        drawIcon.SetResultIconSize();
        // Levels are already saved when this runs, so the start level is the current level minus
        // the amount won: level 5 after winning 2 reads 3, then 5.
        drawIcon.SetAmountText(Language.Get("txt_level", "Game") + " " + (GameSave.GetWeaponLevel(result.Key.Id) - result.Value) + " <sprite=6>  " + GameSave.GetWeaponLevel(result.Key.Id), result.Value);
        iconList.Add(result.Key.Id);
        iconGoList.Add(resultItem);
      }
    }
  }

  public override void Close() {
    base.Close();
    iconList.Clear();
    foreach (GameObject resultGo in iconGoList) {
      Destroy(resultGo);
    }
    confirmButton.gameObject.SetActive(false);
    spinAgainButton.gameObject.SetActive(false);
    singleConfirmButton.gameObject.SetActive(false);
    Singleton<SoundManager>.Instance.Play("UIButtonClick", false);
  }

  void OnSetInitAnimComplete() {
    // Clearing first keeps listeners from piling up when the event fires again on a later spin.
    confirmButton.onClick.RemoveAllListeners();
    spinAgainButton.onClick.RemoveAllListeners();
    singleConfirmButton.onClick.RemoveAllListeners();

    // With no points left only single confirm shows, and if points are still at or below zero it
    // also hides the main weapon button and runs the confirm action before closing.
    if (noMoreWeaponUpgrades) {
      singleConfirmButton.gameObject.SetActive(true);
      if(DataCenter.Instance.WeaponPoint <= 0) {
        singleConfirmButton.onClick.AddListener((parameters["DisableWeaponIcon"] as ButtonFormat).ButtonAction.Invoke);
        singleConfirmButton.onClick.AddListener((parameters[PopupProperty.ConfirmButton] as ButtonFormat).ButtonAction.Invoke);
      }
    } else {
      spinAgainButton.gameObject.SetActive(true);
      confirmButton.gameObject.SetActive(true);
    }

    // Listeners run in the order added, so each action runs before Close; in the spin handler
    // confirm maps to Comfirm and dismiss to SpinAgain.
    confirmButton.onClick.AddListener(
      (parameters[PopupProperty.ConfirmButton] as ButtonFormat).ButtonAction.Invoke);
    confirmButton.onClick.AddListener(Close);

    spinAgainButton.onClick.AddListener(
      (parameters[PopupProperty.DismissButton] as ButtonFormat).ButtonAction.Invoke);
    spinAgainButton.onClick.AddListener(Close);
    singleConfirmButton.onClick.AddListener(Close);
  }
  
}
