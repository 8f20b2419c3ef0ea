/*
 * Acts as a hints popup that also shows a reward icon, but only while the saved rating status is
 * below 2.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;

public class RatePopup : HintsPopup 
{
    [SerializeField]
    protected GameObject rewardIcon;

    protected override void InitPopup()
    {
        base.InitPopup();

        rewardIcon.SetActive(GameSave.RatingStatus < 2);
    }
}
