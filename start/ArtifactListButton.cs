// The host's stand-in for the artifacts menu's collection button: the scene wires it to open the
// artifact list popup (no script of the game opens it), with the artifacts' all-damage bonus as its
// info line.
using System.Collections;
using CalviNor;
using UnityEngine;

public class ArtifactListButton : MonoBehaviour
{
	public void OnClick()
	{
		var parameters = new Hashtable();
		parameters[PopupProperty.Prefab] = Resources.Load<GameObject>("Prefab/Popup/ArtifactListPopup");
		parameters["info"] = Evmevan.Language.Get("txt_plus_all_damage", "Game") + " " + DataCenter.Instance.ArtifactEffect.AllDamageModifier.ToPercentage();
		PopupManager.Instance.ShowPopup(parameters);
	}
}
