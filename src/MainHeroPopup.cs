/*
 * Shows the main hero's panel from the parameters dictionary, along with account stats read
 * straight from game state: artifact count, highest stage and prestige count. The Spine preview
 * and frame size are rebuilt only when the id or lock state changes, and hero 0 can preview
 * unlocked skins. The last previewed skin is committed to the save and to the in-game hero on
 * close.
 */
using Evmevan;
using CalviNor;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainHeroPopup : SimplePopup
{
    [SerializeField]
    protected RectTransform popupFrame;
    [SerializeField]
    protected TextMeshProUGUI title;
    [SerializeField]
    protected Text lvText;
    [SerializeField]
    protected Text dpsText;
    [SerializeField]
    protected Text ascensionText;
    [SerializeField]
    protected Text maxStageText;
    [SerializeField]
    protected Text collectedRelicText;
    [SerializeField]
    protected Text descriptionText;
    [SerializeField]
    protected Transform heroIconContainer;
    [SerializeField]
    protected GameObject heroDropShadow;
    [SerializeField] private GameObject skinSection;
    [SerializeField] private SkinPopupHandler skinHandler;
    /// <summary>
    /// Played each time a new skin is previewed.
    /// </summary>
    [SerializeField] private ParticleSystem particleSystem;
    protected bool lockStatus;
    protected GameObject heroIcon;
    /// <summary>
    /// -1 before the first show, so the first InitPopup rebuilds for any non-negative id.
    /// </summary>
    protected int id = -1;
    /// <summary>
    /// Skin chosen in this popup; it stays -1 until one is previewed, and Close commits it only
    /// when it is non-negative.
    /// </summary>
    protected int skinId = -1;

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
        lvText.text = parameters["lv"].ToString();
        dpsText.text = parameters["dps"].ToString();
        descriptionText.text = parameters["description"].ToString();
        bool isUnlocked = (bool)parameters["isUnlocked"];
        int newId = (int)parameters["id"];
        // Each stat is a localized label followed by its value inside a black color tag.
        collectedRelicText.text = Language.Get("txt_artifact", "Game") + " <color=#000000>" + DataCenter.Instance.ArtifactsList.Count + "</color>";
        maxStageText.text = Language.Get("txt_highest_level", "Game") + " <color=#000000>" + StatisticsHandler.Instance.HighestStage + "</color>";
        ascensionText.text = Language.Get("txt_prestige", "Game") + " <color=#000000>" + GameSave.PrestigeTimes + "</color>";
        if (id != newId || lockStatus != isUnlocked)
        {
            Vector2 size = popupFrame.GetSize();
            // Moving to an id up to NormalHeroCount grows the frame by 500 only when the previous
            // id was above that count; any rebuild for a higher id takes 500 off, whatever the
            // previous id.
            if (newId <= GameSetting.NormalHeroCount)
            {
                if (id > GameSetting.NormalHeroCount) size += Vector2.up * 500;
            }
            else
            {
                size -= Vector2.up * 500;
            }
            popupFrame.SetSize(size);

            id = newId;
            lockStatus = isUnlocked;
            if (heroIcon != null)
            {
                Destroy(heroIcon);
            }

            if (isUnlocked)
            {
                // Loaded from Resources by the prefab parameter and scaled by 130 on x and y for
                // the UI container; the idle animation loops on track 0.
                heroIcon = (Resources.Load("Prefab/Heroes/" + parameters["prefab"]) as GameObject).ToInstantiate(heroIconContainer);
                heroIcon.layer = LayerMask.NameToLayer("UI");
                heroIcon.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle", true);
                heroIcon.transform.localScale = new Vector3(130, 130, 1);
                heroIcon.transform.localPosition = Vector3.zero;
                heroIcon.SetGameObjectLayer("PopupEffect");
                heroDropShadow.SetActive(true);
            }
            else
            {
                heroDropShadow.SetActive(false);
            }
        }
        if (skinSection != null)
        {
            skinSection.SetActive(true);
        }
        if (skinHandler != null)
        {
            skinHandler.InitSkinList();
        }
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

    public override void Close()
    {
        base.Close();
        // A skin is committed only when one was previewed and it differs from the saved index; the
        // main hero then loads whatever index GameSave reports for this id.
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
