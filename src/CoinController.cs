/*
 * Scene singleton that pools coin effects. DropCoin takes inactive coins from a stack or
 * instantiates the prefab, tracks them in activeCoinList and launches them. Coins return through
 * AddReusableObject, which removes them from every list and deactivates them. Auto-collect runs on
 * the low-frequency timer event, when more than 50 coins are queued, and on the earliest active
 * coins when a drop meets a crowded screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinController : SceneInstance<CoinController>
{
    [SerializeField]
    private Sprite[] currencyIcons;
    [SerializeField]
    GameObject CoinPrefab;

    List<CoinEffect> coinEffectList;
    List<CoinEffect> activeCoinList = new List<CoinEffect>();
    Stack<CoinEffect> reusableObject = new Stack<CoinEffect>();
    List<CoinEffect> autoCollectList = new List<CoinEffect>();
    /// <summary>
    /// Base drop point; the MonsterGoldDropPosition property adds a random offset within a radius
    /// of 0.5.
    /// </summary>
    public readonly static Vector3 monsterGoldDropPosition = new Vector3(0, 2, 0);

    void Awake()
    {
        instance = this;
    }

    public static Vector3 MonsterGoldDropPosition
    {
        get
        {
            return monsterGoldDropPosition + (Vector3)Random.insideUnitCircle * 0.5f;
        }
    }

    public Sprite[] CurrencyIcons
    {
        get
        {
            return currencyIcons;
        }
    }

    void OnEnable()
    {
        CalviNor.InGameTimer.TimeLowUpdateEvent += AutoCollect;
    }

    void OnDisable()
    {
        CalviNor.InGameTimer.TimeLowUpdateEvent -= AutoCollect;
    }

    void Start()
    {
        // Objects on layer 8 do not collide with one another in 2D physics.
        Physics2D.IgnoreLayerCollision(8, 8);
    }

    public void DropCoin(int amount, double coinValue, bool isContainSpecial)
    {
        DropCoin(amount, coinValue, MonsterGoldDropPosition, Currency.Coin, isContainSpecial);
    }

    public void DropCoin(int amount, double coinValue, Vector3 position, Currency type, bool isContainSpecial = false)
    {
        // Before a drop, if at least 80 coins are active and at least as many as amount, the first
        // amount of them are collected at once. With 90 active and a drop of 10, the ten earliest
        // listed are collected.
        TryAutoCollectActiveCoin(amount, true);

        for (int i = 0; i < amount; i++)
        {
            CoinEffect coin;
            Currency currType = type;
            if (reusableObject.Count > 0)
            {
                coin = reusableObject.Pop();
                coin.gameObject.SetActive(true);
            }
            else
            {
                coin = CoinPrefab.ToInstantiate(transform).GetComponent<CoinEffect>();
            }
            // Each coin rolls on its own against GameSetting.SpecialCoinChance to become a
            // BlueCoin, and only when isContainSpecial is set.
            if (isContainSpecial && Random.Range(0f, 1f) <= GameSetting.SpecialCoinChance)
            {
                currType = Currency.BlueCoin;
            }

            // The Contains check avoids a duplicate entry for a coin that is still listed.
            if(!activeCoinList.Contains(coin))
            {
                activeCoinList.Add(coin);
            }
            coin.Explsion(position, new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(1.7f, 2f)), coinValue, currType, 1f);
        }
    }

    public void OfflineClaimCoinExplsion(int amount, double coinValue, Vector3 position)
    {
        // The list is replaced on each call, and the coroutine reads the field after its delay, so
        // it collects whichever batch was created last.
        coinEffectList = new List<CoinEffect>();
        for (int i = 0; i < amount; i++)
        {
            CoinEffect coin;
            if (reusableObject.Count > 0)
            {
                coin = reusableObject.Pop();
                coin.gameObject.SetActive(true);
            }
            else
            {
                coin = CoinPrefab.ToInstantiate(transform).GetComponent<CoinEffect>();
            }
            coinEffectList.Add(coin);
            // Offline coins scatter in all directions and are auto-collected 0.5 s later; they are
            // never added to activeCoinList.
            coin.Explsion(position, new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 2f)), coinValue, Currency.Coin, 0.5f);
        }
        StartCoroutine(OfflineClaimCollect());
    }

    IEnumerator OfflineClaimCollect()
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < coinEffectList.Count; i++)
        {
            coinEffectList[i].AutoCollect(false);
        }
    }

    public void AddReusableObject(CoinEffect coin)
    {
        if(autoCollectList.Contains(coin))
        {
            autoCollectList.Remove(coin);
        }

        if(activeCoinList.Contains(coin))
        {
            activeCoinList.Remove(coin);
        }
        coin.gameObject.SetActive(false);

        reusableObject.Push(coin);
    }

    public void AddAutoCollect(CoinEffect coin)
    {
        if(!autoCollectList.Contains(coin))
        {
            autoCollectList.Add(coin);
        }
        // More than 50 queued coins trigger an immediate collect instead of waiting for the next
        // low-frequency tick.
        if (autoCollectList.Count > 50)
        {
            AutoCollect();
        }
    }

    public void AutoCollect()
    {
        for (int i = 0; i < autoCollectList.Count; i++)
        {
            autoCollectList[i].AutoCollect(false);
        }
        autoCollectList.Clear();
    }

    private void TryAutoCollectActiveCoin(int amount, bool skipAnimation)
    {
        int activeCount = activeCoinList.Count;
        if (activeCount < 80 || activeCount < amount)
        {
            return;
        }
        for (int i = 0; i < amount; i++)
        {
            activeCoinList[i].AutoCollect(skipAnimation);
        }
    }
}
