/*
 * Shows every artifact as an icon grouped into one container per rarity, along with per-rarity
 * collected counts, and sends a tapped icon to either a salvage popup or an info popup. Icons are
 * built once in Start and refreshed by UpdateList whenever the popup shows or an artifact sold
 * event arrives. A tap runs EnterDetail, which reads the static SelectedArtifactId, checks the
 * saved level and opens the matching popup through PopupManager. The salvage popup's confirm
 * button calls back into SellArtifact. Pages switch with a cross-fade, and back returns to page 0
 * before it closes the popup.
 */
using Evmevan;
using DG.Tweening;
using CalviNor;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ArtifactListPopup : SimplePopup
{
	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private ScrollRect scrollView;

	[SerializeField]
	private TMPro.TextMeshProUGUI info;

	[SerializeField]
	private CalviNor.UIAnimation.UITweenFadeCrossAnimation[] pageAnimation;

	/// <summary>
	/// Icon containers indexed by rarity minus one, so rarity 1 goes to element 0.
	/// </summary>
	[SerializeField]
	private RectTransform[] contentList;

	/// <summary>
	/// One text per rarity, using the same rarity-minus-one indexing as contentList.
	/// </summary>
	[SerializeField]
	private UnityEngine.UI.Text[] collectedArtifactPerRarityText;

	protected List<ArtifactIcon> iconList = new List<ArtifactIcon>();
	private List<ArtifactData> artifactList;

	protected const float space = 55f;

	protected const float preferOffset = 30f;

	/// <summary>
	/// Shared static selection read by EnterDetail, ShowArtifactSalvage and SellArtifact; -1
	/// matches no artifact.
	/// </summary>
	public static int SelectedArtifactId = -1;

	protected readonly Vector2 iconSize = new Vector2(82f, 82f);

	private int pageIndex = 0;

	void Start()
	{
		GenerateArtifactIcon();
	}

    private void OnEnable()
    {
        ActionController.OnArtifactSold += OnArtifactSold;
    }

    protected override void OnDisable()
    {
        ActionController.OnArtifactSold -= OnArtifactSold;
        base.OnDisable();
    }

    protected override void InitPopup()
	{
		base.InitPopup();
		info.text = parameters["info"].ToString();
		// pageIndex starts at 0, so on a first show this does nothing; later shows return to the
		// first page.
		Back();
	}

    public override void PopupDidShow()
    {
        base.PopupDidShow();
        UpdateList();
        scrollView.enabled = true;
        UpdateCollectedArtifact();
    }

    public override void Close()
    {
        // Resets the scroll to the top and disables scrolling until PopupDidShow enables it again
        // on the next show.
        scrollView.verticalNormalizedPosition = 1f;
        scrollView.enabled = false;
        base.Close();
    }

    protected void GenerateArtifactIcon()
	{
		GameObject prefab = Resources.Load("Prefab/ArtifactIcon") as GameObject;
		// Kept as a field because UpdateCollectedArtifact counts totals from this list, so this
		// method must run before that one.
		artifactList = new List<ArtifactData>(DataCenter.ArtifactDataDic.Values);
        artifactList.Sort((ArtifactData x,ArtifactData y) => 
        {
            return y.Rarity.CompareTo(x.Rarity);
        });
        foreach (ArtifactData artifactData in artifactList)
        {
            // An artifact whose rarity is below 1 or beyond the length of contentList throws here.
            GameObject newIcon = prefab.ToInstantiate(contentList[artifactData.Rarity - 1]);
            ArtifactIcon artifactIcon = newIcon.GetComponent<ArtifactIcon>();
            artifactIcon.SetIcon(artifactData);
			artifactIcon.ButtonAction.AddListener(EnterDetail);
            iconList.Add(artifactIcon);
        }
    }

    private void OnArtifactSold(int id)
    {
        UpdateList();
    }

    public void UpdateList()
	{
		for (int i = 0; i < iconList.Count; i++)
		{
			iconList[i].UpdateStatus();
		}
	}

	public void Back()
	{
		SwitchPage(0);
	}

	public void EnterDetail()
	{
		ArtifactData artifactData;
		// An id missing from ArtifactDataDic, including the initial -1, opens nothing.
		if (DataCenter.ArtifactDataDic.TryGetValue(ArtifactListPopup.SelectedArtifactId, out artifactData))
		{
			int artifactLevel = GameSave.GetArtifactLevel(artifactData.Id);
			if (artifactLevel > 0)
			{
				ShowArtifactSalvage(artifactData);
			}
			else
			{
				ShowArtifactInfo(artifactData);
			}
		}
	}

	private void ShowArtifactInfo(ArtifactData data)
	{
		Hashtable hashtable = new Hashtable();
		hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.ArtifactInfoPopup);
		hashtable["artifactData"] = data;
		PopupManager.Instance.ShowPopup(hashtable);
	}

	private void ShowArtifactSalvage(ArtifactData data)
	{
		// The keys set here are the ones ArtifactPopup.InitPopup reads, so renaming one needs both
		// sides changed.
		Hashtable hashtable = new Hashtable();
		hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.ArtifactPopup);
		long price;
		long relicsBack;
		// price is the cost checked against PremiumCurrency. relicsBack is only shown, in blue, inside the
		// description.
		DataCenter.Instance.CheckSellArtifactPrice(SelectedArtifactId, out price, out relicsBack);
        hashtable[PopupProperty.Description] = string.Format(Language.Get("txt_salvage_artifact", "Game"), Language.Get(data.Name), string.Format("<color=#1A89FF>{0}</color>", relicsBack));
		hashtable["id"] = SelectedArtifactId;
		hashtable["artifactData"] = data;
		hashtable["cost"] = price;
		// Computed here so the salvage popup can show its button as inactive when the premium
		// balance is below the price.
		hashtable["isEnoughGem"] = DataCenter.Instance.PremiumCurrency >= price;
        // ArtifactPopup wires this action to its sell button, followed by its own Close.
        hashtable[PopupProperty.ConfirmButton] = new ButtonFormat(string.Empty, SellArtifact);
		PopupManager.Instance.ShowPopup(hashtable);
	}

	private void SellArtifact()
	{
		SceneInstance<ActionController>.Instance.SellArtifact(SelectedArtifactId);
	}

    private void SwitchPage(int index)
    {
        // Passing the current index is a no-op, so repeated calls don't restart the fades.
        if (index != pageIndex)
        {
            // Activated before FadeIn so the animation runs on an active object.
            if (!pageAnimation[index].gameObject.activeSelf)
            {
                pageAnimation[index].gameObject.SetActive(true);
            }
            pageAnimation[index].FadeIn();
            pageAnimation[pageIndex].FadeOut();
            pageIndex = index;
        }
    }

    public override void BackAction()
    {
        // From any other page, back goes to page 0 first; only a back on page 0 closes the popup.
        if (pageIndex != 0)
        {
            SwitchPage(0);
        }
        else
        {
            base.BackAction();
        }
    }

    private void UpdateCollectedArtifact()
    {
        int totalCount = artifactList.Count;

        Dictionary<int, int> totalPer = new Dictionary<int, int>();
        Dictionary<int, int> collectedPer = new Dictionary<int, int>();
        // ArtifactsList holds owned artifact ids, and each is looked up in ArtifactDataDic below;
        // an id absent from it makes the indexer throw.
        int collectedCount = DataCenter.Instance.ArtifactsList.Count;
        for (int i = 0; i < totalCount; ++i)
        {
            int rare = artifactList[i].Rarity;
            totalPer[rare] = totalPer.ContainsKey(rare) ? totalPer[rare] + 1 : 1;
        }
        for (int i = 0; i < collectedCount; ++i)
        {
            int rare = DataCenter.ArtifactDataDic[DataCenter.Instance.ArtifactsList[i]].Rarity;
            collectedPer[rare] = collectedPer.ContainsKey(rare) ? collectedPer[rare] + 1 : 1;
        }

        // Only rarities present in the full list get text, and a rarity with none owned shows 0.
        // For example, 3 rarity-2 artifacts with 1 owned writes "1/3" into element 1.
        foreach (int rare in totalPer.Keys)
        {
            int collected = 0;
            if(collectedPer.ContainsKey(rare))
            {
                collected = collectedPer[rare];
            }
            collectedArtifactPerRarityText[rare - 1].text = collected + "/" + totalPer[rare];
        }
    }
}
