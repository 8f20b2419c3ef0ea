using CalviNor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits at the end of a fill bar; SpawnEffect puts a pooled tap effect there.
/// </summary>
public class FillFollower : MonoBehaviour
{
    [SerializeField]
    protected Image fill;
    [SerializeField]
    protected GameObject effectPrefab;

    public void SpawnEffect()
    {
        GameObject effect = ReuseableObjectManager.Instantiate(effectPrefab, transform.position, Quaternion.identity);
        effect.transform.SetParent(fill.transform, true);
    }
}
