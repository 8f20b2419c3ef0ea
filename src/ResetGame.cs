/*
 * On start, erases the save data while keeping the current language. It sets the new-game flag
 * unless an account switch is in progress, backs up data, and loads InitScene after 8 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using CalviNor;

public class ResetGame : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// The coroutine starts here, but because of its wait, every reset step below runs before
		// the scene loads.
		StartCoroutine (ReloadScene ());
		// The language is read before ResetAll so that Localization can be reset back to it.
		string currentLang = GameSave.GameLanguage;
		Debug.Log ("RESET GAME SAVE");
		DataCenter.ResetEffectItemDic ();
		GameSave.ResetAll ();
		Localization.Reset (currentLang);
		GameSave.IsNewGame = !SceneInstance<ParseController>.Instance.IsSwitchAccount;
		SceneInstance<ParseController>.Instance.BackupData ();
	}

	protected IEnumerator ReloadScene ()
	{
		yield return new WaitForSeconds (8f);
		AsyncOperation async = SceneManager.LoadSceneAsync ("InitScene");
		yield return async;
	}
}
