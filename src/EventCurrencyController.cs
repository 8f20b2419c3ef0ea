using System.Collections;
using CalviNor;
using UnityEngine;

/// <summary>
/// The seasonal event currency: a killed monster may drop an egg, which lies on the field for a
/// moment and is then gathered into the event points.
/// </summary>
public class EventCurrencyController : SceneInstance<EventCurrencyController>
{
    private const string EggPrefab = "Prefab/Effect/EventEgg";
    private const string EventCurrencyName = "Egg";

    [SerializeField]
    private float collectDelay = 1.5f;

    void Awake()
    {
        instance = this;
    }

    public void CreateEgg()
    {
        GameObject egg = ReuseableObjectManager.Instantiate(EggPrefab, transform);
        egg.transform.position = CoinController.MonsterGoldDropPosition;
        StartCoroutine(Collect(egg));
    }

    private IEnumerator Collect(GameObject egg)
    {
        yield return new WaitForSeconds(collectDelay);
        egg.SetActive(false);
        SceneInstance<ActionController>.Instance.GainSpecialCurrency(EventCurrencyName, 1);
    }
}
