/*
 * Lists the rewards passed in under "RewardDic" as pooled PrizeReward objects inside
 * rewardContent, and closes when the player collects. Pooled objects are reused across shows, so
 * the prefab is only instantiated when more rows are needed than any earlier show created.
 */
using CalviNor;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 뽑기판에 놓여진 모든 리워드를 가져가는 팝업
/// </summary>
public class BingoPrizesCollectPopup : SimplePopup
{
    [SerializeField]
    protected RectTransform rewardContent;

    /// <summary>
    /// Maps reward keys to bingo icon sprite names.
    /// </summary>
    public Dictionary<string, string> rewardIconDic = new Dictionary<string, string>()
    {
        {"Bingo", "icon_points_1"},
        {"Gem", "icon_bingo_6"},
        {"Medal", "icon_bingo_9"},
        {"TimeTravelPotion", "icon_bingo_11"},
        {"easter_2_headpiece", "icon_bingo_1"},
        {"easter_2_weapon", "icon_bingo_3"},
        {"easter_2_outfit", "icon_bingo_2"},
        {"fx_06", "icon_bingo_4" }
    };
    protected List<UnityEngine.GameObject> rewardObjectList = new List<GameObject>();

    protected override void InitPopup()
    {
        base.InitPopup();

        // The cast throws if the parameter is another type; a null dictionary leaves the pool as
        // it was.
        var rewardDic = (Dictionary<string, int>)parameters["RewardDic"];

        if(rewardDic != null)
        {
            int i = 0;
            foreach(var pair in rewardDic)
            {
                GameObject rewardObject;
                // Reuses the pooled object at index i when one exists, and otherwise instantiates
                // and pools a new one.
                if(rewardObjectList.Count - 1 >= i)
                {
                    rewardObject = rewardObjectList[i];
                }
                else
                {
                    rewardObject = (Resources.Load("Prefab/PrizeReward") as GameObject).ToInstantiate(rewardContent);
                    rewardObjectList.Add(rewardObject);
                }
                rewardObject.SetActive(true);
                PrizeReward reward = rewardObject.GetComponent<PrizeReward>();
                ++i;
            }
            // Hides the leftovers: with 5 pooled and 3 rewards, objects 3 and 4 are deactivated.
            while(i < rewardObjectList.Count)
            {
                rewardObjectList[i++].SetActive(false);
            }
        }
    }

    public void CollectPrizes()
    {
        Close();
    }
}
