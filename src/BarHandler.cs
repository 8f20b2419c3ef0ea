/*
 * Base UI bar that shows a localized name key, a health text and a fill fraction. UpdateContent is
 * virtual, so subclasses can add effects around it.
 */
using CalviNor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BarHandler : MonoBehaviour
{
    [SerializeField]
    protected Image bar;
    [SerializeField]
    protected TextMeshProUGUI description;
    [SerializeField]
    protected Localize monsterName;



    public virtual void UpdateContent(string nameKey, string hp, float progress)
    {
        monsterName.Key = nameKey;

        description.text = hp;
        bar.fillAmount = progress;        
    }
}
