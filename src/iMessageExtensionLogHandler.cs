/*
 * Reports sticker sends from a native bridge as analytics events. ReportStickerSentLog builds the
 * prestige and highest-stage parameters once, then on each pass logs up to ten events, lowers the
 * pending count by the number logged and waits 10 seconds. It stops when nothing is left pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iMessageExtensionLogHandler : MonoBehaviour
{
    void Start()
    {

    }

    IEnumerator ReportStickerSentLog()
    {
        int stickerSent = 0;
        var param = new Dictionary<string, string>();
        param.Add("Prestige_Count: ", PluginWrapper.Instance.FlurryParamRounding(GameSave.PrestigeTimes, 5));
        param.Add("Highest_Stage: ", PluginWrapper.Instance.FlurryParamRounding(GameSave.HighestRound, 10));

        while ((stickerSent = PGiMessageExtensionBridge.GetiMessageStickerSent()) > 0)
        {
            // Example: 23 pending sends are reported as 10, then 10, then 3, with passes 10
            // seconds apart.
            int eventReported = Mathf.Min(10,stickerSent);
            for(int i=0; i<eventReported; i++)
            {
                PluginWrapper.Instance.LogFlurryEvent("iMessageStickerUsage", param);
            }

            PGiMessageExtensionBridge.SetiMessageStickerSent(stickerSent - eventReported);
            yield return new WaitForSeconds(10f);
        }
    }
}
