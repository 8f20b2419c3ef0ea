/// <summary>
/// Keys of the Hashtable a popup is opened with; other keys are plain strings read by each popup.
/// </summary>
public enum PopupProperty
{
    Prefab,
    Title,
    Description,
    Image,
    ConfirmButton,
    DismissButton,
    CrossButton
}
