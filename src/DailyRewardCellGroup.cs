/*
 * Groups the daily reward cells: UpdateCells gives each cell its list position as its day index,
 * and SetActiveFrame sizes and moves a highlight frame onto one cell.
 */
using UnityEngine;

public class DailyRewardCellGroup : MonoBehaviour
{
    [SerializeField]
    private System.Collections.Generic.List<DailyRewardCell> cellList;

    [SerializeField]
    private RectTransform activeCellFrame;

    /// <summary>
    /// Small leftward nudge applied to the frame's position.
    /// </summary>
    private Vector3 frameOffset = new Vector3(-1f, 0f, 0f);

    public void UpdateCells()
    {
        for(int i = 0; i < cellList.Count; i++)
        {
            cellList[i].SetIndex(i);
        }
    }

    public void SetActiveFrame(int index)
    {
        DailyRewardCell cell = GetCellAt(index);
        if (cell)
        {
            RectTransform rt = cell.GetComponent<RectTransform>();
            // The frame is 10 units wider and taller than the cell, e.g. a 100x120 cell gets a
            // 110x130 frame.
            Vector2 size = new Vector2(rt.rect.width + 10f, rt.rect.height + 10f);
            activeCellFrame.sizeDelta = size;
            activeCellFrame.localPosition = rt.localPosition + frameOffset;
        }
    }

    private DailyRewardCell GetCellAt(int index)
    {
        // An index past the end of the list yields null, and SetActiveFrame then leaves the frame
        // unchanged.
        if (cellList.Count > index)
        {
            return cellList[index];
        }
        return null;
    }
}
