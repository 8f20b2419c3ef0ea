/*
 * Submits scores through GameAgent only when logged in with GameSave.GameServiceActive set, and
 * logs the result. Scores sent at other times are dropped, not queued.
 */
using UnityEngine;

public class LeaderboardHandler : MonoBehaviour
{
	public static LeaderboardHandler Instance;

    string cachedCode = string.Empty;

 	void Awake(){
		Instance = this;
	}
    public void PostLeaderBoard( string code, int score)
    {
        if (GameAgent.Instance.isLogined() && GameSave.GameServiceActive)
        {
            // Holds only the latest code, for the log line, and is cleared in the callback.
            cachedCode = code;
            GameAgent.Instance.submitScore(code, score, OnPostLeaderboard);
        }
    }

    void OnPostLeaderboard(GSCode _success, string message, long score)
    {
        if (_success == GSCode.SUCCESS)
        {
            Debug.Log("report score success,code: " + cachedCode + " score: " + score);
        }
        else
        {
            Debug.Log("report score failed");
        }
        cachedCode = string.Empty;
    }
}
