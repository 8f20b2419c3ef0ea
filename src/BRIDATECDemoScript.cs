/*
 * Runs a demo screen in which each public handler is bound to a UI control, calls the
 * BRIDATECAgent singleton, and writes a line into the scrolling message box through AppendMsgBox.
 * Start creates the agent and syncs the animation dropdowns and auto-cache labels with the saved
 * BRIDATECSetting values. Interstitial actions use the caption currently shown in the location
 * list as the location name. Callbacks passed to connect, showMoreGame, showInterstitial and
 * showConsent report their results into the same box.
 */
using UnityEngine;
using UnityEngine.UI;
using Evmevan.BRIDATEC;

/// <summary>
/// Demo screen wiring UI buttons, toggles and dropdowns to BRIDATECAgent and logging each result
/// into the message box.
/// </summary>
public class BRIDATECDemoScript : MonoBehaviour
{
	/// <summary>
	/// These are scene references assigned in the Inspector, and every handler uses them without a
	/// null check.
	/// </summary>
	public Text msgBox;
	public ScrollRect msgBoxScroll;
	public InputField m_userIdField;
	public Dropdown m_moreGamesDropDown;
	public Dropdown m_interstitialDropDown;
	public Dropdown m_interstitialList;
	public Text m_autoInterstitialText;
	public Text m_autoMoreGameText;

	/// <summary>
	/// The three toggle handlers show or hide these panels.
	/// </summary>
	public GameObject m_generalPanel;
	public GameObject m_moreGamePanel;
	public GameObject m_interstitialPanel;

	void Start()
	{
		BRIDATECAgent.createInstanceIfNeeded();	//create game object early
		// The dropdown option index is cast to and from AnimationType, so the order of the
		// dropdown options must follow the enum (FromBottom=0 through FromRight=3).
		m_moreGamesDropDown.value = (int)BRIDATECSetting.MoreGameAnimationType;
		m_interstitialDropDown.value = (int)BRIDATECSetting.InterstitialAnimationType;

		UpdateMoreGameCache();
		UpdateInterstitialCache();
	}

	public void OnInitClicked()
	{
		AppendMsgBox("OnInitClicked");
		BRIDATECAgent.Instance.initClient();
	}

	public void OnConnectClicked()
	{
		AppendMsgBox("OnConnectClicked");
		BRIDATECAgent.Instance.connect(OnInitCallback);
	}

	public void OnIsMoreGameCachedClicked()
	{
		AppendMsgBox("OnIsMoreGameCachedClicked: " + BRIDATECAgent.Instance.isMoreGameReady());
	}

	public void OnCacheMoreGameClicked()
	{
		AppendMsgBox("OnCacheMoreGameClicked");
		BRIDATECAgent.Instance.cacheMoreGame();
	}

	public void OnShowMoreGameClicked()
	{
		// The animation type is pushed to the agent right before each show, so a change in the
		// dropdown applies to the next show with no extra step.
		BRIDATECAgent.Instance.setMoreGameAnimationType((BRIDATECDefine.AnimationType)m_moreGamesDropDown.value);
		AppendMsgBox("OnShowMoreGameClicked: " + BRIDATECAgent.Instance.showMoreGame(OnMoreGameCallback));

	}

	public void OnIsInterstitialCachedClicked()
	{
		// The location is the visible caption string of the list, not its index, so each option
		// text must match a location name the agent knows.
		AppendMsgBox("OnIsInterstitialCachedClicked=>" + m_interstitialList.captionText.text + ": " + BRIDATECAgent.Instance.isInterstitialReady(m_interstitialList.captionText.text));
	}

	public void OnCacheInterstitialClicked()
	{
		AppendMsgBox("OnCacheInterstitialClicked=>" + m_interstitialList.captionText.text);
		BRIDATECAgent.Instance.cacheInterstitial(m_interstitialList.captionText.text);
	}

	public void OnCacheAllInterstitialsClicked()
	{
		BRIDATECAgent.Instance.cacheAllInterstitials();
	}

	public void OnShowInterstitialClicked()
	{
		BRIDATECAgent.Instance.setInterstitialAnimationType((BRIDATECDefine.AnimationType)m_interstitialDropDown.value);
		// Like the more-game path, this sets the animation first and then shows the interstitial
		// for the captioned location, logging the bool returned by showInterstitial.
		AppendMsgBox("OnShowInterstitialClicked=> "+ m_interstitialList.captionText.text + " : " + BRIDATECAgent.Instance.showInterstitial(m_interstitialList.captionText.text, OnInterstitialCallback));
	}

	public void OnSetUserIdFieldClicked()
	{
		AppendMsgBox("SetUserId: " + m_userIdField.text);
		BRIDATECAgent.Instance.setCustomUserId(m_userIdField.text);
	}

	public void OnGetDeepLinkDataClicked()
	{
		AppendMsgBox("OnGetDeepLinkDataClicked=> " + BRIDATECAgent.Instance.getDeepLinkData());
	}

	public void OnDeleteDeepLinkDataClicked()
	{
		AppendMsgBox("OnDeleteDeepLinkDataClicked");
		BRIDATECAgent.Instance.removeDeepLinkData();
	}
				
	public void OnSendDeepLinkDataClicked()
	{
		AppendMsgBox("OnSendDeepLinkDataClicked: testapp://host/page1");
		// Hands a custom-scheme URL to the OS so deep-link handling can be exercised and then read
		// back with the Get Deep Link button.
		Application.OpenURL ("testapp://host/page1");
	}

	/// <summary>
	/// Each toggle handler receives the toggle's new state and passes it straight to SetActive on
	/// its panel.
	/// </summary>
	public void OnGeneralToggleOnOff(bool _isOnOff)
	{
		Debug.Log ("OnGeneralOnOff: " + _isOnOff);
		m_generalPanel.SetActive (_isOnOff);
	}

	public void OnMoreGameToggleOnOff(bool _isOnOff)
	{
		m_moreGamePanel.SetActive (_isOnOff);
	}

	public void OnInterstitialToggleOnOff(bool _isOnOff)
	{
		m_interstitialPanel.SetActive (_isOnOff);
	}

	public void OnQuitClicked()
	{		
		Application.Quit();
	}

	const string kEmptyString = " ";

	public void OnClearMessageBoxClicked()
	{
		msgBox.text = kEmptyString;
		msgBox.text = string.Empty;
	}

	public void OnAutoInterstitialClicked()
	{
		// Sends the negation of the current stored flag and then redraws the label from
		// BRIDATECSetting, so the label shows the new state only once the agent has stored it.
		BRIDATECAgent.Instance.setAutoCacheInterstitial (!BRIDATECSetting.isAutoCachedInterstitial);
		UpdateInterstitialCache ();
	}

	public void OnAutoMoreGameClicked()
	{
		BRIDATECAgent.Instance.setAutoCacheMoreGame (!BRIDATECSetting.isAutoCachedMoreGame);
		UpdateMoreGameCache ();
	}

	public void OnCheckConsentClicked()
	{
		AppendMsgBox("OnCheckConsentClicked=> "+ BRIDATECAgent.Instance.isConsentGiven());
	}

	public void OnSetConsentFalseClicked()
	{
		AppendMsgBox("OnSetConsentFalseClicked!");
		BRIDATECAgent.Instance.setConsent (false);
	}

	public void OnShowConsentClicked()
	{
		AppendMsgBox("OnShowConsentClicked!");
		BRIDATECAgent.Instance.showConsent ("http://promo-studio.example/contact-us/privacy-policy", OnConsentCallback);
	}

	private void AppendMsgBox(string msg)
	{
		// Each message ends with CRLF, and a verticalNormalizedPosition of 0 scrolls the view to
		// the bottom so the newest line is visible.
		msgBox.text += msg + "\r\n";
		msgBoxScroll.verticalNormalizedPosition = 0f;
	}

	/// <summary>
	/// This handler is given to connect and logs whether the connection succeeded.
	/// </summary>
	private void OnInitCallback(bool _success)
	{
		AppendMsgBox("Init Result: " + _success);
	}
	private void OnMoreGameCallback()
	{
		AppendMsgBox("More Game Closed");
	}

	private void OnInterstitialCallback()
	{
		AppendMsgBox("Interstitial Closed");
	}

	private void OnConsentCallback(bool _consentGiven)
	{
		AppendMsgBox("OnConsentCallback: " + _consentGiven);
	}

	private void UpdateMoreGameCache()
	{
		// The label shows the stored flag on a second line, for example "Auto Cache More Game
		// Now:" followed by "True".
		m_autoMoreGameText.text = "Auto Cache More Game Now: \n" + BRIDATECSetting.isAutoCachedMoreGame;
	}

	private void UpdateInterstitialCache()
	{
		m_autoInterstitialText.text = "Auto Cache Interstitial Now: \n" + BRIDATECSetting.isAutoCachedInterstitial;
	}
}
