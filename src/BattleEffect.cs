using System.Collections;
using CalviNor;
using Spine.Unity;
using TMPro;
using UnityEngine;

/// <summary>
/// The battle's effect layer: floating damage numbers and texts, hit and death effects, and the
/// shadow clone that walks in to fight while its skill lasts. Effects are pooled and hidden again
/// after they have played.
/// </summary>
public class BattleEffect : SceneInstance<BattleEffect>
{
    private const string DamageEffectPath = "Prefab/Effect/DamageEffectObject";
    private const string HeroDiePath = "Prefab/Effect/Die_Effect";
    private const string InstantlyKillPath = "Prefab/Effect/ActiveSkills/InstantlyKill_Hit";
    private const string ActiveSkillEffectPath = "Prefab/Effect/ActiveSkills/";

    /// <summary>The clone's Spine object in the scene, off-screen until the skill calls it in.</summary>
    [SerializeField]
    private SkeletonAnimation shadowCloneAnimation;
    [SerializeField]
    private float shadowCloneAttackDuration = 0.5f;
    [SerializeField]
    private float shadowCloneAttack2Duration = 0.5f;

    /// <summary>Seconds a floating text or effect stays before it goes back to the pool.</summary>
    [SerializeField]
    private float effectTime = 1f;

    private static readonly Color32 normalDamageColor = new Color32(255, 255, 255, 255);
    private static readonly Color32 criticalDamageColor = new Color32(255, 200, 40, 255);

    private BattleCatAnimationHandler shadowClone;

    public BattleCatAnimationHandler ShadowClone
    {
        get
        {
            if (shadowClone == null)
            {
                shadowClone = new BattleCatAnimationHandler(-1, shadowCloneAttackDuration, shadowCloneAttack2Duration,
                    new FadeCrossStep(1f, 0.1f, 0.9f), new FadeCrossStep(1f, 0.1f, 0.9f), shadowCloneAnimation);
            }
            return shadowClone;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        // The clone listens to the game clock; it must not outlive the scene.
        if (shadowClone != null)
            shadowClone.SetDie();
    }

    public void HeroDieEffect(int heroId)
    {
        // -1 means no hero died.
        if (heroId == -1 || !DataCenter.Instance.HeroDic.ContainsKey(heroId))
            return;
        Play(HeroDiePath, DataCenter.Instance.HeroDic[heroId].Position);
    }

    public void PointToEffect(string effectName, Vector3 position)
    {
        if (string.IsNullOrEmpty(effectName) || effectName == "na")
            return;
        Play(ActiveSkillEffectPath + effectName, position);
    }

    public void InstantlyKillHitEffect()
    {
        Play(InstantlyKillPath, SceneInstance<InGameCoordinate>.Instance.BattleCenter);
    }

    /// <summary>Floats a text from a point by the given offset, count times, slightly apart.</summary>
    public void GenerateFloatText(string text, Color32 color, Vector3 position, Vector3 offset, int fontSize, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Vector3 from = position + (Vector3)(Random.insideUnitCircle * 0.2f * i);
            FloatText(text, color, from, from + offset, fontSize);
        }
    }

    /// <summary>Floats a damage number from one point to another, count times.</summary>
    public void GenerateDamageEffect(double damage, Vector3 from, Vector3 to, int fontSize, int count)
    {
        for (int i = 0; i < count; i++)
            FloatText(damage.ToDecimalDisplay(), criticalDamageColor, from, to, fontSize);
    }

    /// <summary>Floats a damage number over the enemy; a critical one is larger and golden.</summary>
    public void GenerateDamageEffect(double damage, bool isCritical, int count)
    {
        Vector3 center = SceneInstance<InGameCoordinate>.Instance.BattleCenter + Vector3.up;
        for (int i = 0; i < count; i++)
        {
            Vector3 from = center + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.2f, 0.2f));
            FloatText(damage.ToDecimalDisplay(), isCritical ? criticalDamageColor : normalDamageColor, from, from + Vector3.up, isCritical ? 40 : 30);
        }
    }

    private void FloatText(string text, Color32 color, Vector3 from, Vector3 to, int fontSize)
    {
        GameObject obj = ReuseableObjectManager.Instantiate(DamageEffectPath, transform);
        TextMeshProUGUI textBox = obj.GetComponentInChildren<TextMeshProUGUI>();
        if (textBox != null)
            textBox.color = color;
        obj.transform.position = from;
        obj.GetComponent<FloatInEffect>().Play(text, from, to, fontSize);
        StartCoroutine(HideLater(obj));
    }

    private void Play(string path, Vector3 position)
    {
        GameObject obj = ReuseableObjectManager.Instantiate(path, transform);
        obj.transform.position = position;
        StartCoroutine(HideLater(obj));
    }

    private IEnumerator HideLater(GameObject obj)
    {
        yield return new WaitForSeconds(effectTime);
        if (obj != null)
            obj.SetActive(false);
    }
}
