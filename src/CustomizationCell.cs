/*
 * Table cell with no per-row data to refresh: both update hooks are empty, and a click queues and
 * shows the customization popup.
 */
using System.Collections;

public class CustomizationCell : GameTableViewCell
{
    public override void UpdateProgressiveInformations() { }
    public override void UpdateInformations() { }

    public void OnClick()
    {
        Hashtable htMessage = new Hashtable();
        htMessage[PopupProperty.Prefab] = SceneInstance<CalviNor.PopupManager>.Instance.GetPopupPrefab(PopupPrefab.CustomizationPopup);
        SceneInstance<CalviNor.PopupManager>.Instance.AddPopupToQueueAndShow(htMessage);
    }
}
