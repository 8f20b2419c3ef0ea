/*
 * Runs a game-services popup with a main page and a cloud-save page, shows the signed-in user's
 * object id and lets it be copied once per opening. SwitchPage cross-fades entries of the pages
 * array, indexed by GameServicesPage values, and currentPage tracks the visible one. Because of
 * this, back first returns to the main page and only then closes. While enabled, the popup listens
 * to ParseController.OnLoginOrLink to refresh the id text.
 */
using Evmevan;
using Parse;
using UnityEngine;
using CalviNor;
using CalviNor.UIAnimation;
using TMPro;
using UnityEngine.Purchasing;
using RectTransform = UnityEngine.RectTransform;
using UnityEngine.UI;

public class GameServicesPopup : SimplePopup
{
	public enum GameServicesPage
	{
		MainPage,
		CloudSave
	}

	[SerializeField] private Localize title;
	[SerializeField] private UITweenFadeCrossAnimation[] pages;
	[SerializeField] private GameServicesLoginButton loginButton;
	[SerializeField] private TextMeshProUGUI objectId;
	[SerializeField] private ImageSetter copyButton;
	
	/// <summary>
	/// Index into pages; SwitchPage is its only writer.
	/// </summary>
	private GameServicesPage currentPage;
	/// <summary>
	/// Starts true when no user is signed in, so CopyId does nothing; after one copy it blocks
	/// further copies until the next enable.
	/// </summary>
	private bool isAlreadyCopyObjectId;
	
	protected override void InitPopup()
	{
		base.InitPopup();
		Singleton<SoundManager>.Instance.OnPopupShow();
	}

	private void OnEnable()
	{
		ParseController.OnLoginOrLink += OnLoginOrLink;
		// The handler ignores its code argument, so this call just sets the id text for the
		// current user state.
		OnLoginOrLink(PFCode.SUCCESS);
		copyButton.SetUIActive(SceneInstance<ParseController>.Instance.IsCurrentUserAvailable);

		isAlreadyCopyObjectId = !SceneInstance<ParseController>.Instance.IsCurrentUserAvailable;
	}

	protected override void OnDisable()
	{
		ParseController.OnLoginOrLink -= OnLoginOrLink;
		base.OnDisable();
	}

	public void SwitchPage(int pageIndex)
	{
		int currentPageIndex = (int) currentPage;

		// Picking the page already shown skips the fade but still plays the click sound.
		if (currentPageIndex != pageIndex)
		{
			// A page that is still inactive is switched on before its fade-in starts.
			if (!pages[pageIndex].gameObject.activeSelf)
			{
				pages[pageIndex].gameObject.SetActive(true);
			}
			pages[pageIndex].FadeIn();
			pages[currentPageIndex].FadeOut();

			currentPage = (GameServicesPage) pageIndex;
		}

		Singleton<SoundManager>.Instance.Play("UIButtonClick");
	}

	public override void Close()
	{
		base.Close();
		Singleton<SoundManager>.Instance.OnPopupClose();
		Singleton<SoundManager>.Instance.Play("UIButtonClick");
		if (SceneInstance<PopupManager>.Instance.OnPopupClosed != null)
		{
			SceneInstance<PopupManager>.Instance.OnPopupClosed(typeof(GameServicesPopup).ToString());
		}
	}

	public override void BackAction()
	{
		if (currentPage == GameServicesPage.MainPage)
		{
			base.BackAction();
		}
		else
		{
			SwitchPage((int) GameServicesPage.MainPage);
		}
	}

	public void OnLeaderboardsButtonPressed()
	{
		// Both service buttons return silently without a network; otherwise they hand the
		// requested action to the GS controller's sign-in call.
		if(!PluginWrapper.Instance.IsNetworkAvailable)
			return;
		SceneInstance<GSController>.Instance.LoginInWithAction(GSAction.Leaderboard);
	}

	public void OnAchievementsButtonPressed()
	{
		if(!PluginWrapper.Instance.IsNetworkAvailable)
			return;
		SceneInstance<GSController>.Instance.LoginInWithAction(GSAction.Achievement);
	}

	public void OnCloudSaveButtonPressed()
	{
		SwitchPage((int) GameServicesPage.CloudSave);
	}

	public void OnLoginButtonPressed()
	{
		if (loginButton)
		{
			loginButton.OnClick();
		}
		
		// Calls base.Close rather than this class's Close, so popup-closed listeners are not
		// notified on this path.
		base.Close();
		Singleton<SoundManager>.Instance.OnPopupClose();
		Singleton<SoundManager>.Instance.Play("UIButtonClick");
	}

	private void OnLoginOrLink(PFCode _code)
	{
		if (ParseAgent.Instance.IsCurrentUserAvailable)
		{
			objectId.text = ParseUser.CurrentUser.ObjectId;
		}
		else
		{
			objectId.text = Language.Get("txt_not_logged_in", "Game");
		}
	}

	public void CopyId()
	{
		if (SceneInstance<ParseController>.Instance.IsCurrentUserAvailable && !isAlreadyCopyObjectId)
		{
			UniPasteBoard.SetClipBoardString(ParseUser.CurrentUser.ObjectId);
			copyButton.SetStatus(ButtonStatus.Deactive);
			isAlreadyCopyObjectId = true;
		}
	}
}
