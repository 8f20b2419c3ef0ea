using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// An artifact in the collection list: its icon in its rarity frame, dark until owned, with its
/// level. A tap selects it (ArtifactListPopup.SelectedArtifactId) and raises ButtonAction.
/// </summary>
public class ArtifactIcon : MonoBehaviour
{
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected Image frame;
    [SerializeField]
    protected Text level;

    protected ArtifactData data;
    protected UnityEvent buttonAction = new UnityEvent();

    public UnityEvent ButtonAction { get { return buttonAction; } }

    public void SetIcon(ArtifactData data)
    {
        this.data = data;
        icon.sprite = ArtifactTableView.Sprites.GetSpriteByName(data.IconName);
        frame.sprite = ArtifactTableView.Sprites.GetSpriteByName(DataCenter.ArtifactRarityDic[data.Rarity].UIFrame);
        UpdateStatus();
    }

    public void UpdateStatus()
    {
        int artifactLevel = GameSave.GetArtifactLevel(data.Id);
        icon.color = artifactLevel > 0 ? Color.white : Color.black;
        level.gameObject.SetActive(artifactLevel > 0);
        level.text = artifactLevel.ToString();
    }

    public void OnClick()
    {
        ArtifactListPopup.SelectedArtifactId = data.Id;
        buttonAction.Invoke();
    }
}
