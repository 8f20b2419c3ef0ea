/*
 * On each enable, shows icon sprite 0 when SocialMenu reports read permission, otherwise sprite 1,
 * then resizes the icon and reapplies localisation.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendButton : MonoBehaviour
{
	[SerializeField] Image icon;
	[SerializeField] Sprite[] iconSprites;
	[SerializeField] CalviNor.Localize localizeScript;

	void OnEnable()
	{
		RefreshButton ();
	}

	public void RefreshButton()
	{
		if (SocialMenu.Instance.IsReadPermissionGranted ())
		{
			icon.sprite = iconSprites [0];
		}
		else
		{
			icon.sprite = iconSprites [1];
		}
		icon.SetNativeSize ();
		localizeScript.OnLocalize ();
	}
}
