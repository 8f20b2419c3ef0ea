/*
 * An on-screen IMGUI button starts a coroutine that downloads a currency quote CSV with the legacy
 * WWW class and logs the raw response. Each click starts another request.
 */
using UnityEngine;
using System.Collections;

public class QueryCurrenies : MonoBehaviour
{

    public QueryCurrenies()
    {
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(100, 200, 100, 100), "Query"))
        {
            StartCoroutine(QueryCurreny());
        }
    }

    IEnumerator QueryCurreny()
    {
        WWW query = new WWW("http://finance.yahoo.com/d/quotes.csv?e=.csv&f=sl1d1t1&s=USDINR=X");
        yield return query;

        Debug.Log(query.text);
    }

}
