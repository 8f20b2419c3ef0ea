/*
 * Records detected cheats and can announce them. CheatHandle raises the total cheat count in
 * GameSave and also raises a per-kind counter for the three recognised method strings. Any other
 * string only reaches the total. It then logs the method and sends an analytics event. CheatNotice
 * shows a simple popup naming the method, with a close cross button.
 */
using System.Collections.Generic;
using UnityEngine;
using CalviNor;

public class CheatHandler : MonoBehaviour
{



    public CheatHandler()
    {

    }

    public void CheatHandle(string cheatMethod)
    {

        //Increase the cheat count.

        GameSave.CheatCount++;


        Debug.Log("Cheated by method - " + cheatMethod);


        // Matching is exact and case-sensitive, so a string such as "speed hack" counts only
        // toward the total.
        switch (cheatMethod)
        {
            case "Obscured Cheating":
                GameSave.ObscuredCheatCount++;
                break;

            case "Injection":
                GameSave.InjectionCount++;
                break;

            case "Speed Hack":
                GameSave.SpeedHackCount++;
                break;
        }

        // The event is built after the increments, so on a save starting at zero the first
        // detected cheat reports CheatCount "1".
        var cheatParameters = new Dictionary<string, string>();
        cheatParameters.Add("CheatMethod", cheatMethod);
        cheatParameters.Add("CheatCount", GameSave.CheatCount.ToString());
        PluginWrapper.Instance.LogFlurryEvent("Cheat", cheatParameters);
    }

    public void CheatNotice(string method)
    {
        System.Collections.Hashtable args = new System.Collections.Hashtable();
        args[PopupProperty.Title] = "Cheat Detaction";
        args[PopupProperty.Description] = "Cheated by method - " + method + "\n (This is only for cheat test)";
        args[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
        args[PopupProperty.CrossButton] = new ButtonFormat();

        SceneInstance<PopupManager>.Instance.ShowPopup(args);
    }

}
