/*
 * Shows a hero's details from the parameters dictionary. An unlocked hero gets a live Spine
 * preview, a locked one gets a lock overlay with a static icon, and normal heroes also get a skill
 * list. The preview and frame size are rebuilt only when the id or lock state changes, so
 * reopening for the same hero reuses the existing icon. For hero 0 the preview can try on unlocked
 * skins, and the last one tried is applied to the save and to the in-game hero only on close.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using CalviNor;
using Spine.Unity;
using UnityEngine.UI;
using RectTransform = UnityEngine.RectTransform;

public class HeroPopup : SimplePopup
{
	[SerializeField] protected RectTransform popupFrame;
	[SerializeField] protected TextMeshProUGUI title;
	[SerializeField] protected Text nameText;
	[SerializeField] protected TextMeshProUGUI lvText;
	[SerializeField] protected Text dpsText;
	[SerializeField] protected Text descriptionText;
	[SerializeField] protected Transform heroIconContainer;
	[SerializeField] protected GameObject[] lockobjects;
	[SerializeField] protected GameObject heroDropShadow;
	[SerializeField] protected Image hideImage;
	[SerializeField] protected TableViewBase skillTableView;

	[SerializeField] protected UnityEngine.UI.ScrollRect skillScrollRect;
	[SerializeField] private TextMeshProUGUI weaponButtonDesc;
	[SerializeField] private GameObject skinSection;
	[SerializeField] private SkinPopupHandler skinHandler;
	
	protected bool lockStatus;
	protected GameObject heroIcon;
	/// <summary>
	/// Set when a new hero is loaded so that PopupDidShow scrolls the skill list back to the top
	/// once.
	/// </summary>
	protected bool resetY;
	/// <summary>
	/// -1 before the first show, so the first InitPopup rebuilds for any non-negative id.
	/// </summary>
	protected int id = -1;
	/// <summary>
	/// Skin previewed in this popup; -1 means none has been tried.
	/// </summary>
	protected int skinId = -1;
	protected ParticleSystem particleSystem;

	public TextMeshProUGUI Title
	{
		get => title;
		set => title = value;
	}

	public int Id
	{
		get => id;
		set => id = value;
	}

	protected override void InitPopup()
	{
		base.InitPopup();
		title.text = parameters["title"].ToString();
		nameText.text = parameters["name"].ToString();
		lvText.text = parameters["lv"].ToString();
		dpsText.text = parameters["dps"].ToString();
		descriptionText.text = parameters["description"].ToString();
		if (weaponButtonDesc)
		{
			weaponButtonDesc.text = parameters["weaponDesc"].ToString();
		}
		bool isUnlocked = (bool) parameters["isUnlocked"];
		int newId = (int) parameters["id"];
        // The skill table shows only for ids up to GameSetting.NormalHeroCount.
        skillTableView.gameObject.SetActive((newId <= GameSetting.NormalHeroCount));
		if (id != newId || lockStatus != isUnlocked)
		{
			Vector2 size = popupFrame.GetSize();
			// The frame is 500 units shorter for ids above 20; growing back only when the previous
			// id was above 20, and shrinking only when it was not, keeps the two states balanced.
			if (newId <= GameSetting.NormalHeroCount)
			{
				if (id > GameSetting.NormalHeroCount) size += Vector2.up * 500;
			}
			else
			{
				if (id <= GameSetting.NormalHeroCount) size -= Vector2.up * 500;
			}
			popupFrame.SetSize(size);

			id = newId;
			lockStatus = isUnlocked;
			resetY = true;
			if (heroIcon != null)
			{
				// The previous preview is destroyed before a new one is loaded, so the container
				// does not keep the old hero.
				Destroy(heroIcon);
			}

			if (isUnlocked)
			{
				// The prefab comes from Resources under Prefab/Heroes/ by the prefab parameter;
				// its idle animation loops on track 0, and a scale of 130 on x and y sizes the
				// skeleton for the UI container.
				heroIcon = (Resources.Load("Prefab/Heroes/" + parameters["prefab"]) as GameObject).ToInstantiate(heroIconContainer);
				heroIcon.layer = LayerMask.NameToLayer("UI");
				heroIcon.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle", true);
				heroIcon.transform.localScale = new Vector3(130, 130, 1);
				heroIcon.transform.localPosition = Vector3.zero;
				heroIcon.SetGameObjectLayer("PopupEffect");
				lockobjects.SetActive(false);
				heroDropShadow.SetActive(true);
			}
			else
			{
				heroDropShadow.SetActive(false);
				lockobjects.SetActive(true);
				// Locked heroes show a sprite looked up by the icon parameter instead of a
				// skeleton.
				hideImage.sprite = HeroesTableView.Sprites.GetSpriteByName(parameters["icon"].ToString());
			}
		}

		// Includes inactive children; this system plays whenever a new skin is previewed.
		particleSystem = GetComponentInChildren<ParticleSystem>(true);
		if (skinSection != null)
		{
			skinSection.SetActive(true);
		}
		if (skinHandler != null)
		{
			skinHandler.InitSkinList();
		}
		
		// Set skin to player 
		if (id == 0)
		{
			// Each open shows hero 0's saved skin on the preview.
			heroIcon.GetComponent<SkeletonAnimation>().Skeleton.SetSkin(DataCenter.SkinDic[GameSave.GetHeroSkinIndex(0)].SkinName);
		}
	}

	public void SetHeroSkin(int index)
	{
		// Ignores heroes other than 0, locked skins and the skin already previewed; a new skin
		// plays the particle burst and swaps the preview's skin.
		if (id == 0 && GameSave.GetHeroSkinUnlock(0, index) && skinId != index)
		{
			if (particleSystem != null)
			{
				particleSystem.Play(true);
			}
			skinId = index;
			heroIcon.GetComponent<SkeletonAnimation>().Skeleton.SetSkin(DataCenter.SkinDic[index].SkinName);
		}
	}

	public override void PopupDidShow()
	{
		base.PopupDidShow();
		skillScrollRect.enabled = true;
		if (resetY)
		{
			skillTableView.TableViewScript.scrollY = 0;
			resetY = false;
		}
	}

	public override void Close()
	{
		base.Close();
		skillScrollRect.enabled = false;
		// A skin is committed only when one was previewed and it differs from the saved index;
		// after ChangeSkin, the main hero loads whatever index GameSave then reports.
		if (id == 0 && skinId >= 0 && skinId != GameSave.GetHeroSkinIndex(0))
		{
			DataCenter.Instance.ChangeSkin(id, skinId);
			// To make the main hero change the skin after viewing the latest skin
			DataCenter.Instance.Vellafen.MainHeroAnimation.AnimationController.skeleton.SetSkin(DataCenter.SkinDic[GameSave.GetHeroSkinIndex(id)].SkinName);
		}
	}

	public void ToggleSkinSection()
	{
		if (skinSection != null)
		{
			// Toggles from the hierarchy state, so the section is switched on whenever a parent
			// keeps it hidden.
			skinSection.SetActive(!skinSection.activeInHierarchy);
		}
	}
}
