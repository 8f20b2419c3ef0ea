/*
 * Schedules and drives the fairy: a repeating timer shows it, a second timer sends it away if it
 * is not tapped, and a tap picks a random fairy effect and applies it, either through a falling
 * gift effect or at once. Start wires the FairyAnimator's click and end events to DropGold and
 * FairyEnd, and FairyEnd rearms the show timer for the next appearance. The sound started when the
 * fairy appears is kept in audioSource and stopped on tap, leave or end. MakeItRain and
 * GenerateRainEffect spawn rain effects across the top of the screen in batches.
 */
using UnityEngine;
using CalviNor;
using System.Collections;
using System.Collections.Generic;
using static FairyAnimator;
using UnityEngine.UI;
using System;

public class FairyController : SceneInstance<FairyController>
{
    private static SpriteReference sprites;
    private Timer fairyTimer;
    private Timer fairyTimeoutTimer;
    private bool isColletedBonus;
    private bool isTimeout;
    private FairyAnimator fairy;

    [SerializeField]
    private GameObject[] waypoints;

    void Awake()
    {
        SceneInstance<FairyController>.instance = this;
    }

    private AdvanceAudioSource audioSource;

    /// <summary>
    /// Loads the sprite dictionary on first access and reuses it afterwards; the field is static,
    /// so every instance shares the same copy.
    /// </summary>
    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/FairyIconImage");
            }
            return sprites;
        }
    }

    /// <summary>
    /// Instantiates the FairyUI prefab under this object on first access, which happens in Start;
    /// if that instance is destroyed, Unity's null check makes the next access create a new one.
    /// </summary>
    public FairyAnimator Fairy
    {
        get
        {
            if (fairy == null)
            {
                fairy = Resources.Load<GameObject>("Prefab/FairyUI").ToInstantiate(transform).GetComponent<FairyAnimator>();
            }
            return fairy;
        }
    }

    public GiftEffectHandler GetGiftEffect()
    {
        GameObject giftEffect = ReuseableObjectManager.Instantiate("Prefab/Effect/GiftEffect", Vector3.zero, Quaternion.identity);
        // SetParent keeps world scale by default, so local scale is reset to one afterwards to
        // take on this object's scale.
        giftEffect.transform.SetParent(transform);
        giftEffect.transform.localScale = Vector3.one;

        return giftEffect.GetComponent<GiftEffectHandler>();
    }
    public GiftEffectHandler GetRainEffect()
    {
        GameObject rainEffect = ReuseableObjectManager.Instantiate("Prefab/Effect/RainEffect", Vector3.zero, Quaternion.identity);
        rainEffect.transform.SetParent(transform);
        rainEffect.transform.localScale = Vector3.one;

        return rainEffect.GetComponent<GiftEffectHandler>();
    }


    /// <summary>
    /// Events are attached before the fairy is hidden; the first appearance comes after the
    /// DataCenter frequency, and later ones are scheduled by FairyEnd.
    /// </summary>
    void Start()
    {
        Fairy.OnFairyClicked += DropGold;
        Fairy.OnFairyEnd += FairyEnd;
        Fairy.gameObject.SetActive(false);
        fairyTimer = new Timer(DataCenter.Instance.GetFairyFrequency());
        fairyTimeoutTimer = new Timer(13.5f);
        fairyTimer.OnTimeIsUp += ShowFairy;
        fairyTimeoutTimer.OnTimeIsUp += FairyLeave;
        fairyTimer.StartTimer();
    }

    public void ShowFairy(int timerId)
    {
        // During the tutorial or against a boss no fairy appears, and the show timer retries every
        // 3 seconds instead.
        if (TutorialController.IsTutorial == false && DataCenter.Instance.CurrentEnemy.Type != EnemyType.Boss)
        {
            Fairy.gameObject.SetActive(true);
            Fairy.Play();

            audioSource = CalviNor.SoundManager.Instance.Play("Eagle", true);

            // The timeout falls between 12.5 and 14.5 seconds (13.5 plus or minus 1), after which
            // FairyLeave runs.
            fairyTimeoutTimer.Reset(13.5f + UnityEngine.Random.Range(-1f, 1f));
            fairyTimeoutTimer.StartTimer();
        }
        else
        {
            fairyTimer.Reset(3f);
            fairyTimer.StartTimer();
        }
    }

    public void SendFairy(GameObject target)
    {
        // The fairy lands 0.3 units below the target: a target at y 2.0 moves the last waypoint to
        // y 1.7.
        Vector3 landingPosition = target.transform.position;
        float landingY = target.transform.position.y;
        landingY -= 0.3f;
        landingPosition.y = landingY;

        waypoints[waypoints.Length - 1].transform.position = landingPosition;

        target.SetActive(false);
        // Stopping fairyTimer keeps ShowFairy from firing while this sent fairy is out; FairyEnd
        // starts it again.
        fairyTimer.StopTimer();
        Fairy.gameObject.SetActive(true);

        Fairy.Send(target, waypoints);

        audioSource = CalviNor.SoundManager.Instance.Play("Eagle", false);

        fairyTimeoutTimer.Reset(13.5f + UnityEngine.Random.Range(-1f, 1f));
        fairyTimeoutTimer.StartTimer();

    }

    public void FairyLeave(int timerId)
    {
        // A creature left untapped is sent off; a tapped one (Stay) is already on its way out.
        if (Fairy.CurrentStatus != FairyStatus.Stay)
        {
            Fairy.SetLeave();
            // The sound is stopped only in this branch; for a tapped fairy DropGold has already
            // stopped it.
            if (audioSource != null)
            {
                audioSource.Stop();
            }
        }
    }

    public void FairyEnd()
    {
        // Stopping the timeout keeps FairyLeave from running later on a fairy that has already
        // ended.
        if (fairyTimeoutTimer.IsCounting)
        {
            fairyTimeoutTimer.StopTimer();
        }
        Fairy.gameObject.SetActive(false);
        if (audioSource != null)
        {
            audioSource.Stop();
        }
        // After the first appearance, the gap between fairies is a fixed 75 seconds rather than
        // the DataCenter frequency.
        fairyTimer.Reset(75f);
        fairyTimer.StartTimer();
    }

    public void DropGold()
    {
        FairyEffectData data = DataCenter.Instance.GetRandomFairyData();
        if (audioSource != null)
        {
            audioSource.Stop();
        }
        SoundManager.Instance.Play("OrkoClick", false);
        // A Free effect arrives by a gift falling from the fairy's position, and its callback
        // applies the effect 0.3 units above where the gift explodes; any other price applies the
        // effect at once at Vector3.zero.
        if (data.Price.Equals("Free"))
        {
            GiftEffectHandler handler = GetGiftEffect();
            handler.Callback = (position) =>
            {
                SceneInstance<ActionController>.Instance.ExecuteFairyEffect(data, position + new Vector3(0f, 0.3f));
            };
            handler.Play(Fairy.transform.position);

            // The reused effect object may come back inactive, so it is switched on after Play has
            // set it up.
            if (!handler.gameObject.activeSelf)
            {
                handler.gameObject.SetActive(true);
            }
        }
        else
        {
            SceneInstance<ActionController>.Instance.ExecuteFairyEffect(data, Vector3.zero);
        }
    }
    public IEnumerator MakeItRain(MethodVector explosionCallback, int amount, int round)
    {
        Vector3 left = SceneInstance<InGameCoordinate>.Instance.GetCoordinate(Horizontal.Left, Vertical.Top);
        Vector3 right = SceneInstance<InGameCoordinate>.Instance.GetCoordinate(Horizontal.Right, Vertical.Top);

        // round is capped at amount, and each round spawns up to ceil(amount / round) effects
        // until amount is reached: amount 10 with round 3 gives 4, 4 and 2; amount 0 makes round
        // 0, so nothing spawns.
        round = Mathf.Min(amount, round);
        int eachRound = Mathf.CeilToInt((float)amount / round);
        int count = 0;

        for (int i = 0; i < round; i++)
        {
            for (int j = 0; j < eachRound && count < amount; j++)
            {
                Vector3 position = new Vector3(UnityEngine.Random.Range(left.x, right.x), left.y);
                GenerateRainEffect(position, explosionCallback);

                count++;
            }

            // The 0.1-second pause also follows the last round.
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void GenerateRainEffect(Vector3 fromPosition, MethodVector explosionCallback)
    {
        GiftEffectHandler handler = GetRainEffect();
        // The handler calls explosionCallback once, with the effect's position when it explodes.
        handler.Callback = explosionCallback;
        handler.Play(fromPosition);

        if (!handler.gameObject.activeSelf)
        {
            handler.gameObject.SetActive(true);
        }
    }
}
