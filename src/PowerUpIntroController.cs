/*
 * Plays a named power-up intro for a skill, then runs a completion callback. Start instantiates
 * each intro prefab under this object, keyed by Name. PlayPowerUpIntro rolls against
 * introTriggerPercentage, and on a hit a coroutine plays the intro and polls it every frame until
 * it stops. Every path ends by invoking the callback, so callers are never left waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpIntroController : MonoBehaviour
{
    protected static PowerUpIntroController instance;
    public static PowerUpIntroController Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }
            // This lazy lookup covers access before Awake has run.
            instance = FindObjectOfType<PowerUpIntroController>();
            return instance;
        }
    }

    [SerializeField]
    private SimplePowerUpIntro[] powerUpIntroList;


    private bool isPlayingIntro;
    public bool IsPlayingIntro { get => isPlayingIntro; }

    private Dictionary<string, SimplePowerUpIntro> powerUpIntroDict = new Dictionary<string, SimplePowerUpIntro>();

    [Range(0, 1)]
    [SerializeField]
    private float introTriggerPercentage = 1.0f;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Init();
    }

    void Init()
    {
        for (int i = 0; i < powerUpIntroList.Length; i++)
        {
            // The first prefab with a given name wins, and later duplicates are skipped.
            if (!powerUpIntroDict.ContainsKey(powerUpIntroList[i].Name))
            {
                SimplePowerUpIntro powerUpIntro = Instantiate<SimplePowerUpIntro>(powerUpIntroList[i], transform);
                powerUpIntroDict.Add(powerUpIntro.Name, powerUpIntro);
            }
        }
    }

    public void PlayPowerUpIntro(ActiveSkillData skill, Action callback = null)
    {
        if (!TriggerIntro())
        {
            // When no intro is rolled, the callback runs synchronously before the method returns.
            callback?.Invoke();
            return;
        }
        StartCoroutine(PlayPowerUpIntroRoutine(skill, callback));
    }

    private bool TriggerIntro()
    {
        float rand = UnityEngine.Random.value;
        // Random.value lies in [0,1], so a percentage of 1.0 always plays and 0.5 plays about half
        // the time.
        if (rand > introTriggerPercentage) return false;
        return true;
    }

    private IEnumerator PlayPowerUpIntroRoutine(ActiveSkillData skill, Action callback = null)
    {
        SimplePowerUpIntro powerUpIntro;
        if (powerUpIntroDict.TryGetValue(skill.PowerUpIntro, out powerUpIntro))
        {
            isPlayingIntro = true;
            powerUpIntro.Play(skill);
            while (powerUpIntro.IsPlaying)
            {
                yield return null;
            }
            // The callback runs while IsPlayingIntro is still true.
            callback?.Invoke();
            isPlayingIntro = false;
        }
        else
        {
            // The callback still runs after this warning, so a missing intro only skips the
            // visuals.
            Debug.LogWarning(name + " powerup intro does not exists");
            callback?.Invoke();
        }
    }
}
