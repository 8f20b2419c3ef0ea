/*
 * Shows the total hero DPS in a text field. It redraws on each DataCenter DPS event while enabled,
 * and once on enable from the current value.
 */
using UnityEngine;
using CalviNor;
using TMPro;

public class HeroesDPSIndicator : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI dpsText;

    private void OnEnable()
    {
        // Subscribes, then draws at once so the text is not stale until the next event; OnDisable
        // removes the handler.
        DataCenter.OnHeroDPSUpdated += OnHeroDPSUpdated;
        UpdateDPS(DataCenter.Instance.CurrentHeroDamage);
    }

    private void OnDisable()
    {
        DataCenter.OnHeroDPSUpdated -= OnHeroDPSUpdated;
    }

    private void OnHeroDPSUpdated(double data)
    {
        UpdateDPS(data);
    }

    private void UpdateDPS(double newDPS)
    {
        dpsText.text = Evmevan.Language.Get("txt_master_dps", "Game") + " <color=#E17B28>" + SystemExtensions.ToDecimalDisplay(newDPS) + "</color>";
    }
}
