// The host's stand-in for the friends leaderboard button: the scene wires it to open the leaderboard
// popup (no script of the game opens it), which then lays out the friends' scores or the invite prompt.
using System.Collections;
using CalviNor;
using UnityEngine;

public class LeaderboardButton : MonoBehaviour
{
	public void OnClick()
	{
		var parameters = new Hashtable();
		parameters[PopupProperty.Prefab] = Resources.Load<GameObject>("Prefab/Popup/LeaderboardPopup");
		((LeaderboardPopup)PopupManager.Instance.ShowPopup(parameters)).InitPopupUI();
	}
}
