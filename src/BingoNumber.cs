/*
 * Shows one bingo number, and its status picks the overlays: Unmarked shows neither, Marked shows
 * the mark, and Bingo shows both the mark and the line.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number on the bingo board, drawn by its status.
/// </summary>
public class BingoNumber : MonoBehaviour
{
    public enum NumberBoardStatus
    {
        Unmarked,
        Marked,
        Bingo
    }

    [SerializeField]
    protected Text number;
    [SerializeField]
    protected GameObject mark;
    [SerializeField]
    protected GameObject line;

    public void SetNumber(int n)
    {
        number.text = n.ToString();
    }

    public void SetNumberBoardStatus(NumberBoardStatus status)
    {
        mark.SetActive(status != NumberBoardStatus.Unmarked);
        line.SetActive(status == NumberBoardStatus.Bingo);
    }
}
