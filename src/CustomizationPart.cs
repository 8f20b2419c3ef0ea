/*
 * A UI cell that shows one customization item and reacts to its lock state and selection.
 * SetCustomizationPart must run first, since Lock, Purchase and Selected all read the stored data.
 * Lock and UnLock switch the frame, overlay, unlock button and effect text position. When the
 * toggle turns on, an unlocked item is saved as the category's choice and the menu refreshes. A
 * locked item is only previewed, with its icon and effect text raised above the other children.
 * Unlocking goes through a confirm popup whose confirm button calls Purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using Hashtable = System.Collections.Hashtable;
using CalviNor;

public class CustomizationPart : Locker
{
	[SerializeField]
	protected ImageSetter lockImage;
	[SerializeField]
	protected Image selectedFrame;
	[SerializeField]
	protected Image blackImage;
	[SerializeField]
	protected Button unlockButton;
	[SerializeField]
	protected TextMeshProUGUI priceText;
	[SerializeField]
	protected Image iconImage;

	[SerializeField]
	protected TMProLocalize nameText;

	[SerializeField]
	protected TMProLocalize effectText;
	[SerializeField]
	protected RectTransform effectRecTransform;

	[SerializeField]
	protected Toggle selectionToggle;

	[SerializeField]
	protected PurchaseButtonChecker buttonChecker;

	[SerializeField]
	protected ImageSetter bgImage;
	
	[SerializeField]
	protected Image unlockFrame;

	[SerializeField]
	protected ImageSetter partFrame;
	[SerializeField]
	protected GameObject newAlert;
	/// <summary>
	/// The Vector3 literals convert to Vector2 with z dropped. Locked cells place the effect text
	/// at y 55, and unlocked cells at y 19.22.
	/// </summary>
	protected Vector2 lockedPosition = new Vector3 (0, 55);
	protected Vector2 unlockedPosition = new Vector3 (0, 19.22f);

	public Toggle SelectionToggle
	{
		get
		{
			return selectionToggle;
		}
	}
	protected bool isInited = false;
	public bool IsInited
	{
		get
		{
			return isInited;
		}
		set
		{
			isInited = value;
		}
	}

	protected CustomizationContentData data;
	public CustomizationContentData Data
	{
		get
		{
			return data;
		}
	}
	protected bool isPreviewing;
	public bool IsPreviewing
	{
		get
		{
			return isPreviewing;
		}
		// The setter only acts when the value changes, so the stored sibling indices always come
		// from the last switch into preview. Moving the effect text to the last sibling after the
		// icon leaves it drawn above the icon.
		set
		{
			if (isPreviewing != value)
			{
				if (value)
				{
					//Bring children to top
					iconSibling = iconImage.transform.GetSiblingIndex ();
					effectTextSibling = effectText.transform.GetSiblingIndex ();
					iconImage.transform.SetAsLastSibling ();
					effectText.transform.SetAsLastSibling ();
				}
				else
				{
					iconImage.transform.SetSiblingIndex (iconSibling);
					effectText.transform.SetSiblingIndex (effectTextSibling);
				}

				isPreviewing = value;
			}
		}
	}
	protected int iconSibling;
	protected int effectTextSibling;
	/// <summary>
	/// Non-purchasable items show "???" and target Currency.NA, but the button stays interactable
	/// in both branches. The effect value is scaled to a percentage before Round(2): for example,
	/// 0.125 becomes 12.5.
	/// </summary>
	public void SetCustomizationPart (CustomizationContentData data)
	{
		this.data = data;
		nameText.Key = data.Name;
		if (data.Purchasable)
		{
			priceText.text = GameSetting.GetUnit (data.PriceCurrency) + data.Cost.ToDecimalDisplay ();
			buttonChecker.SetButtonInteractable = true;
			buttonChecker.SetTarget (data.PriceCurrency, data.Cost);
		}
		else
		{
			priceText.text = "???";
			buttonChecker.SetButtonInteractable = true;
			buttonChecker.SetTarget (Currency.NA, data.Cost);
		}

		iconImage.sprite = CustomizationMenuController.Sprites.GetSpriteByName (data.Icon);
		iconImage.SetNativeSize ();
		effectText.Set (data.EffectDescription, (data.EffectValue * 100f).Round (2));

		selectedFrame.enabled = false;
		// If a reused cell was previewing, this puts its children back in their original order.
		IsPreviewing = false;
	}
	public override void Lock ()
	{
		lockImage.SetStatus (ButtonStatus.Deactive);
		partFrame.SetStatus (ButtonStatus.Deactive);
		unlockFrame.enabled = false;
		blackImage.enabled = true;
		// The unlock button and the new-item alert only appear when the plugin reports the item as
		// available.
		bool isAvaliable = PluginWrapper.Instance.CheckCustomizationAvailability (data);
		unlockButton.gameObject.SetActive (isAvaliable);
		if (isAvaliable)
		{
			newAlert.SetActive (data.NewSign);
		}
		effectRecTransform.anchoredPosition = lockedPosition;
	}

	public override void UnLock ()
	{
		lockImage.SetStatus (ButtonStatus.Normal);
		partFrame.SetStatus (ButtonStatus.Normal);
		unlockFrame.enabled = true;
		blackImage.enabled = false;
		unlockButton.gameObject.SetActive (false);
		newAlert.SetActive (false);
		effectRecTransform.anchoredPosition = unlockedPosition;
	}
	/// <summary>
	/// The confirm popup text includes whatever priceText holds, which can be "???". Confirming
	/// calls Purchase on this cell.
	/// </summary>
	public void UnlockButtonClicked ()
	{
		Hashtable table = new Hashtable ();
		table [PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab (PopupPrefab.CustomizationConfirmPopup);
		table [PopupProperty.ConfirmButton] = new ButtonFormat ("txt_confirm", Purchase);
		table [PopupProperty.DismissButton] = new ButtonFormat ("txt_cancel");
		table [PopupProperty.Description] = string.Format (Evmevan.Language.Get ("txt_unlock_prize_popup_desc"), priceText.text);
		table ["data"] = data;
		SceneInstance<PopupManager>.Instance.ShowPopup (table, SceneInstance<SpinResultHandler>.Instance.transform);
	}
	/// <summary>
	/// The cell changes only when the controller reports success and the item is purchasable.
	/// Selected then reruns with the toggle's current state, so an item that is already toggled on
	/// is saved as selected right away.
	/// </summary>
	public void Purchase ()
	{
		if (SceneInstance<ActionController>.Instance.UnlockCustomization (data))
		{
			if (data.Purchasable)
			{	
				IsLock = false;
				IsPreviewing = false;
				Selected (selectionToggle.isOn);
			}
		}
	}

	public void SetVisualSelected (bool isSelected)
	{
		if (isSelected)
		{
			lockImage.SetStatus (ButtonStatus.Active);
			partFrame.SetStatus (ButtonStatus.Active);
		}
		else
		{
			// When not selected, the frame returns to Deactive for locked items and Normal for
			// unlocked ones.
			lockImage.SetStatus (IsLock ? ButtonStatus.Deactive : ButtonStatus.Normal);
			partFrame.SetStatus (IsLock ? ButtonStatus.Deactive : ButtonStatus.Normal);
		}

		bgImage.SetUIActive (isSelected);
		selectedFrame.enabled = isSelected;
	}
	public void Selected (bool isOn)
	{
		// Toggle changes made before IsInited is true neither save nor preview.
		if (IsInited)
		{
			if (isOn)
			{
				// The hero popup receives the item whether or not it is locked. Only unlocked
				// items are written to the save, keyed by Catergory with the Mark as the value.
				CustomizationHeroPopup.Instance.SetCustomization (data, IsLock);
				if (!IsLock)
				{
				
					GameSave.SetSelectedCustomization (data.Catergory, data.Mark);
					RefreshVisualSelected ();

				}
				else
				{
					IsPreviewing = true;
				}
			}
			else
			{
				IsPreviewing = false;
			}
		}
	}

	public void RefreshVisualSelected ()
	{
		SceneInstance<CustomizationMenuController>.Instance.RefreshVisualSelected ();
	}
}
