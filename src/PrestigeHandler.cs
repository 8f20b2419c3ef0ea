/*
 * Plays a voice-over for the current prestige count, then on Prestige saves the reset and loads
 * BattleScene once most of that clip has played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PrestigeHandler : MonoBehaviour
{
    private float voLength;
    void Start()
    {
        // The clip number is capped at 10: 3 prestiges plays "time travel 3", and 25 plays "time
        // travel 10".
        var clip = VoiceOverController.Instance.PlayVoiceOverByName("time travel " + Mathf.Min(10, GameSave.PrestigeTimes));
        if (clip)
        {
            voLength = clip.length;
        }
    }

    public void Prestige()
    {
        GameSave.Prestige();
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        // The scene loads 2 seconds before the clip ends: a 5 s clip waits 3 s, while a 1 s clip
        // or no clip waits 0 s.
        yield return new WaitForSeconds(Mathf.Max(0,voLength-2));
        AsyncOperation async = SceneManager.LoadSceneAsync("BattleScene");
        yield return async;
    }
}
