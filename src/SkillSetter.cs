using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero row's passive skill slots: the owned skills with their icons in the hero's colour, the
/// rest locked.
/// </summary>
public class SkillSetter : MonoBehaviour
{
    [SerializeField]
    protected Image[] skillIcons = new Image[0];

    public void SetSkill(int index, Sprite sprite, Color32 color)
    {
        if (index < skillIcons.Length)
        {
            skillIcons[index].sprite = sprite;
            skillIcons[index].color = color;
        }
    }

    /// <summary>
    /// Every slot from index on shows the sprite (the lock) in the colour.
    /// </summary>
    public void SetRemain(int index, Sprite sprite, Color color)
    {
        for (int i = index; i < skillIcons.Length; i++)
        {
            skillIcons[i].sprite = sprite;
            skillIcons[i].color = color;
        }
    }
}
