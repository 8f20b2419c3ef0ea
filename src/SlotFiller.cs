/*
 * Shows sprites one at a time in a fixed row of Image slots, keeping the last filled index and
 * setting AllFilled once the final slot is used; ResetAllSlots hides every slot and starts the row
 * over.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotFiller : MonoBehaviour
{
    /// <summary>
    /// 所有slots (Image類型)
    /// </summary>
    [SerializeField]
    private Image[] slots;

    /// <summary>
    /// 所有slots是否都已填入
    /// </summary>
    private bool allFilled;
    public bool AllFilled
    {
        get { return allFilled; }
    }

    /// <summary>
    /// 現在已填滿格數
    /// </summary>
    private int currentFillIndex = -1;

    /// <summary>
    /// 填入下一個slot
    /// </summary>
    /// <param name="sprite">要加入的圖片</param>
    public void FillNext(Sprite sprite)
    {
        if(allFilled)
        {
            return;
        }

        // Starting from -1, the first call fills slot 0; with three slots, the third call fills
        // slot 2 and sets allFilled, and any later call returns early.
        currentFillIndex++;
        slots[currentFillIndex].sprite = sprite;
        slots[currentFillIndex].gameObject.SetActive(true);

        if (currentFillIndex == slots.Length - 1)
        {
            allFilled = true;
        }
    }

    /// <summary>
    /// Reset所有slots
    /// </summary>
    public void ResetAllSlots()
    {
        for(int i = 0; i < slots.Length; i++)
        {
            // Sprites are left in place, since FillNext sets each sprite again before showing it.
            slots[i].gameObject.SetActive(false);
        }
        currentFillIndex = -1;
        allFilled = false;
    }
}
