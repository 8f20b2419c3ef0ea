using UnityEngine;

/// <summary>
/// One prize line in the bingo collect popup (Prefab/PrizeReward).
/// </summary>
public class PrizeReward : MonoBehaviour
{
}
