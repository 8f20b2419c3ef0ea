using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The row of active-skill buttons. Box n shows the skill that comes n-th in id order;
/// ActiveSkillTimerDic finds a skill's box by id, so ActiveEffectController can drive its timers.
/// </summary>
public class ActiveSkillButtonManager : MonoBehaviour
{
    public static ActiveSkillButtonManager Instance;

    public ActiveSkillBox[] SkillBoxs;

    public Dictionary<int, ActiveSkillBox> ActiveSkillTimerDic { get; private set; }

    void Awake()
    {
        Instance = this;
        ActiveSkillTimerDic = new Dictionary<int, ActiveSkillBox>();
        List<int> skills = DataCenter.Instance.ActiveSkillList;
        for (int i = 0; i < SkillBoxs.Length && i < skills.Count; i++)
        {
            SkillBoxs[i].SetSkill(DataCenter.ActiveSkillDataDic[skills[i]]);
            ActiveSkillTimerDic[skills[i]] = SkillBoxs[i];
        }
    }

    void OnEnable()
    {
        ActionController.OnActiveSkillUpgraded += OnActiveSkillUpgraded;
    }

    void OnDisable()
    {
        ActionController.OnActiveSkillUpgraded -= OnActiveSkillUpgraded;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    void Start()
    {
        // Cooldowns restored from the save run without a button; they are shown from here on.
        foreach (KeyValuePair<int, Timer> pair in ActiveEffectController.Instance.CoolDownTimer)
        {
            if (ActiveSkillTimerDic.ContainsKey(pair.Key) && pair.Value.IsCounting)
            {
                pair.Value.OnCounting += ActiveSkillTimerDic[pair.Key].OnCoolDownCounting;
                ActiveSkillTimerDic[pair.Key].StartCoolDown();
            }
        }
    }

    private void OnActiveSkillUpgraded(int id)
    {
        if (ActiveSkillTimerDic.ContainsKey(id))
            ActiveSkillTimerDic[id].RefreshLock();
    }
}
