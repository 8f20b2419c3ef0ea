/*
 * Builds a scrollable grid of the configured hero's unlocked skins and keeps one of them
 * highlighted. InitSkinList destroys the old cells, adds a button for each unlocked skin and pads
 * the grid with empty cells up to nine. It turns scrolling back on one frame later, at the top.
 * Clicking a skin asks the parent MainHeroPopup to apply it, then SelectSkinCell swaps the
 * highlight from the old cell to the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinPopupHandler : MonoBehaviour
{
    [SerializeField]
    private int heroId;
    [SerializeField]
    private GameObject buttonPrefab;
    [SerializeField]
    private GameObject emptyCellPrefab;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Transform content;
    private List<GameObject> buttons;
    private SpriteReference spriteReference;
    private const int minCell = 9;
    int currentSelectedIndex = -1;
    void Awake()
    {
        spriteReference = GetComponent<SpriteReference>();
    }

    /// <summary>
    /// Needs InitSkinList to have run, because the list is created there. An index past the end
    /// returns null.
    /// </summary>
    public GameObject GetButtonAt(int index)
    {
        if (buttons.Count > index)
            return buttons[index];
        return null;
    }

    public void InitSkinList()
    {
        scrollRect.enabled = false;

        var heroData = DataCenter.HeroDataDic[heroId];
        if (buttons == null)
            buttons = new List<GameObject>();

        // Unity destroys the old objects at the end of the frame, but the list is emptied at once,
        // so new indices start at 0.
        ClearAllButtons();

        foreach (var skinId in heroData.SkinData)
        {
            if (GameSave.GetHeroSkinUnlock(0, skinId))
            {
                GameObject button = Instantiate(buttonPrefab, content);
                var skinData = DataCenter.SkinDic[skinId];
                var cell = button.GetComponent<SkinCell>();
                // The cell's id is its position in buttons, because the button is added at the end
                // right after. This keeps GetButtonAt(cell.id) correct.
                cell.Init(buttons.Count, skinData);

                cell.CellButton.onClick.AddListener(() =>
                    {
                        GetComponentInParent<MainHeroPopup>().SetHeroSkin(skinData.Id);

                        SelectSkinCell(cell.id);
                    });
                button.name = "Skin_" + skinData.Id;
                if (spriteReference != null)
                    cell.Icon.sprite = spriteReference.GetSpriteByName(skinData.Icon);
                button.SetActive(true);
                buttons.Add(button);
            }
        }

        // Three unlocked skins add 6 empty cells; twelve add none.
        int noOfEmptyCell = Math.Max(minCell - buttons.Count, 0);
        for (int i = 0; i < noOfEmptyCell; i++)
        {
            GameObject button = Instantiate(emptyCellPrefab, content);
            buttons.Add(button);
        }

        StartCoroutine(EnableScroll());
    }

    IEnumerator EnableScroll()
    {
        // Waits one frame, then scrolls to the top, where a vertical normalized position of 1
        // means top, and turns scrolling back on.
        yield return null;
        scrollRect.verticalNormalizedPosition = 1;
        scrollRect.enabled = true;
    }

    void ClearAllButtons()
    {
        foreach (GameObject button in buttons)
        {
            Destroy(button);
        }
        buttons.Clear();
    }

    void SelectSkinCell(int index)
    {
        var button = GetButtonAt(index);
        if (button)
        {
            // The old highlight is set back to Normal only when a different cell is picked;
            // clicking the same cell again just keeps it Active.
            if (currentSelectedIndex != -1 && currentSelectedIndex != index)
                GetButtonAt(currentSelectedIndex).GetComponent<ImageSetter>().SetStatus(ButtonStatus.Normal);
            button.GetComponent<ImageSetter>().SetStatus(ButtonStatus.Active);
            currentSelectedIndex = index;
        }
    }
}
