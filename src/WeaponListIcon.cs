/*
 * One weapon entry in the list popup: it shows the saved level, raises an alert when that level
 * differs from the level last viewed, and selecting it opens the detail and records the level as
 * viewed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Evmevan;
using CalviNor;

public class WeaponListIcon : WeaponIcon {

	[SerializeField] TextMeshProUGUI weaponLevel;
	[SerializeField] NoticeIcon alertIcon;
	[SerializeField] Image selectedImage;

	private WeaponListPopup weaponListPopup;
	private int currentViewWeaponLevel;

	public void Init(WeaponListPopup weaponPopup) {
		weaponListPopup = weaponPopup;
	}

	public void ShowWeaponDetail() {
		ShowSelectedImage(true);
		weaponListPopup.RefreshWeaponDetail(Id);
		Singleton<SoundManager>.Instance.Play("UIButtonClick", false);
		alertIcon.SetStatus(false);
		GameSave.SetViewWeaponLevel(Id, currentViewWeaponLevel);
	}

	/// <summary>
	/// Must run before ShowWeaponDetail, which saves currentViewWeaponLevel, now holding the
	/// current level.
	/// </summary>
	public void SetLevelText() {
		int newViewWeaponLevel = GameSave.GetWeaponLevel(Id);
		currentViewWeaponLevel = GameSave.GetViewWeaponLevel(Id);
		if (newViewWeaponLevel > 0 && currentViewWeaponLevel != newViewWeaponLevel) {
			alertIcon.SetStatus(true);
		}
	    weaponLevel.text = newViewWeaponLevel.ToString();
		currentViewWeaponLevel = newViewWeaponLevel;
	}

	public void ShowSelectedImage(bool enable) {
		selectedImage.gameObject.SetActive(enable);
	}
}
