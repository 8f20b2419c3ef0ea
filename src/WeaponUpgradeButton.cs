/*
 * Shows the weapon point balance as "x" and the total, refreshed on enable and on each
 * ActionController increase.
 */
using UnityEngine;
using CalviNor;
using Evmevan;
using TMPro;

public class WeaponUpgradeButton : MonoBehaviour {

  [SerializeField] TextMeshProUGUI weaponPoints;

  void OnEnable() {
    ActionController.OnWeaponPointsIncreased += OnWeaponPointsIncreased;
    weaponPoints.text = "x" + DataCenter.Instance.WeaponPoint;
  }

  void OnDisable() {
    ActionController.OnWeaponPointsIncreased -= OnWeaponPointsIncreased;
  }

  /// <summary>
  /// Shows the current total rather than adding amount.
  /// </summary>
  void OnWeaponPointsIncreased(int amount) {
    weaponPoints.text = "x" + DataCenter.Instance.WeaponPoint;
  }

}
