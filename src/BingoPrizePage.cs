using UnityEngine;

/// <summary>
/// The prizes page of the bingo popup; the back key returns from it to the board.
/// </summary>
public class BingoPrizePage : MonoBehaviour
{
}
