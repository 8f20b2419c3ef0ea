/*
 * Autosave toggle that also swaps a timer icon. Enabling without a user ends on timerDisabled,
 * because the base fallback calls the overridden AutoSaveDisabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Evmevan;

public class CloudSaveMenuAutoSave : AutoSaveButton
{
    [SerializeField]
    private Sprite timerEnabled;
    [SerializeField]
    private Sprite timerDisabled;
    [SerializeField]
    private Image timer;

    protected override void AutoSaveDisabled(bool loggedInSocial)
    {
        timer.sprite = timerDisabled;
        base.AutoSaveDisabled(loggedInSocial);
    }

    protected override void AutoSaveEnabled(bool loggedInSocial)
    {
        timer.sprite = timerEnabled;
        base.AutoSaveEnabled(loggedInSocial);
    }
}
