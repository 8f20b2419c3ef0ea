/*
 * Sizes the leaderboard popup to the screen and fills it from Facebook friend data when read
 * permission is granted. InitPopupUI lerps the content height and scale by screen ratio and places
 * the top and bottom pieces around the middle. It then either shows a loading icon while
 * SocialMenu fetches data, or clears any old list and shows only the invite button. GenerateList
 * is the fetch callback: it hides the loader, adds the player to the friend list, sorts by score
 * and sizes the content around the invite button.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using CalviNor;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;

public class LeaderboardPopup : SimplePopup
{
    #region Properties

    [SerializeField]
    private RectTransform top;
    [SerializeField]
    private RectTransform middle;
    [SerializeField]
    private RectTransform content;
    [SerializeField]
    private RectTransform bottom;

    [SerializeField]
    private RectTransform playerCell;
    [SerializeField]
    private RectTransform inviteFriendButton;
    [SerializeField]
    private InviteFriendButton inviteFriendButtonScript;
    [SerializeField]
    private ScrollRect scrollView;
    [SerializeField]
    private GameObject loadingIcon;

    /// <summary>
    /// Height and scale are lerped between these minimum and maximum values by screen ratio;
    /// overlap pulls the top and bottom pieces into the middle.
    /// </summary>
    private float maxHeight = 780;
    private float maxScale = 1;
    private float minHeight = 600;
    private float minScale = 0.85f;
    private float overlap = 50;
    private float topOffset = 20;
    private float interval = 15;
    private float contentHeight;
    private List<RectTransform> rankingTransformList = new List<RectTransform>();

    #endregion

    #region Methods

    public void InitPopupUI()
    {
        // Scale popup
        contentHeight = Calculation.LerpByScreenRatio(minHeight, maxHeight);
        transform.localScale = Calculation.LerpByScreenRatio(minScale, maxScale) * Vector3.one;
        middle.sizeDelta = new Vector2(middle.GetWidth(), contentHeight);

        // Set position
        float topBottomPos = contentHeight / 2 - overlap;
        top.localPosition = new Vector3(0, topBottomPos);
        bottom.localPosition = new Vector3(0, -topBottomPos);

		inviteFriendButton.gameObject.SetActive(true);
		if (SocialMenu.Instance.IsReadPermissionGranted()) // Check if the user granted Facebook read permission
		{
			scrollView.vertical = true;
			SetLoadingStatus(true);
            SocialMenu.Instance.GetFacebookData(GenerateList);
			
		}
		else
		{
            if (SocialMenu.Instance.PlayerList != null)
            {
                // Without permission, any earlier list is emptied so that a later GenerateList
                // starts without old entries.
                rankingTransformList.Clear();
                SocialMenu.Instance.PlayerList.Clear();
            }
			SetLoadingStatus(false);
			scrollView.vertical = false;
			// The invite button sits a third of the content height below centre: 200 units down
			// for a height of 600.
			inviteFriendButton.localPosition = new Vector3(0, -contentHeight/3);
			content.sizeDelta = new Vector2(content.GetWidth(), contentHeight);
			SetRewardActive(false);
		}
    }

	private void SetLoadingStatus(bool isLoading)
	{
		loadingIcon.SetActive(isLoading);
		content.gameObject.SetActive(!isLoading);
	}
	private void SetRewardActive(bool isActive)
	{

	}
	private void GenerateList()
	{
	    SetLoadingStatus(false);
        List<Player> playerList = SocialMenu.Instance.PlayerList;
        Player gamePlayer = SocialMenu.Instance.GamePlayer;
        // The player is appended to SocialMenu's own list, so that list now includes them.
        playerList.Add(gamePlayer);
	    
		// Layout starts topOffset below the top edge, and the height grows by each placed element,
		// here only the invite button.
		float posY = -topOffset;
		float height = topOffset;

        if (playerList != null && playerList.Count > 0)
        {
            Dictionary<string, Sprite> playerPicDic = SocialMenu.Instance.playerPic;
            // Sorts highest score first, since comparing y with x reverses the natural order.
            playerList.Sort(delegate (Player x, Player y) { return y.Score.CompareTo(x.Score); });

            inviteFriendButton.gameObject.SetActive(true);
            inviteFriendButton.localPosition = new Vector3(0, posY);
            height += inviteFriendButton.GetHeight();
            content.sizeDelta = new Vector2(content.GetWidth(), height);
        }
	}

	public void OnInviteFriendClicked()
	{
		// Without permission, the click only closes the popup.
		if (SocialMenu.Instance.IsReadPermissionGranted())
		{
			SocialMenu.Instance.InviteFriends();
		}
		else
		{
			Close();
		}
	}
	public void CollectFacebookReward()
	{
	}
	#endregion
}
