/*
 * On start, resets hero levels, applies the cloud save, and then loads BattleScene asynchronously.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SetCloudSave : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start ()
	{
		GameSave.ResetHeroLevelDict ();
		PGCloudSavedGameManager.Instance.SetGameSave ();
		AsyncOperation async = SceneManager.LoadSceneAsync ("BattleScene");
		yield return async;
	}
}
