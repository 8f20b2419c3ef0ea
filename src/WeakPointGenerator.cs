/*
 * Spawns tappable weak points near the enemy while a normal monster is alive. Monster events turn
 * generation on and off, and each in-game timer tick rolls GetProbability to add one point while
 * fewer than the set maximum are active. Points are pooled: handlers end themselves and come back
 * through AddUsableWeakPointObject, and GenerateWeakPoint reuses a pooled object before it makes a
 * new one. The Get methods scale probability, speed, duration and size by the current round and
 * artifact modifiers.
 */
using System.Collections.Generic;
using CalviNor;
using UnityEngine;

public class WeakPointGenerator : SceneInstance<WeakPointGenerator>
{
    /// <summary>
    /// Handlers pick their wandering targets around this centre; the Vector3 is converted, so its z
    /// is dropped.
    /// </summary>
    public static readonly Vector2 weakPointCenterPosition = new Vector3(0f, 1.5f);

    /// <summary>
    /// 可使用的弱點物件
    /// </summary>
    private Stack<GameObject> usableWeakPointObject = new Stack<GameObject>();
    /// <summary>
    /// Each instantiated handler stays here while its object exists, pooled or active; only
    /// destroyed handlers are removed.
    /// </summary>
    private List<WeakPointHandler> weakPointList = new List<WeakPointHandler>();

    /// <summary>
    /// 生成區域
    /// </summary>
    private Vector2[] pointList = { new Vector2(0f, 2.46f), new Vector2(0f, 0.88f) };
    /// <summary>
    /// Paired by index with pointList: index 0 spawns within 0.95 of (0, 2.46).
    /// </summary>
    private float[] radiusList = { 0.95f, 1.04f };

    /// <summary>
    /// 是否產生弱點
    /// </summary>
    private bool isGenerate = false;

    /// <summary>
    /// 當腳本初始化時執行
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 當腳本啟用時執行
    /// </summary>
    void OnEnable()
    {
        ActionController.OnMonsterBeKilled += OnMonsterBeKilled;
        // Leaving a boss battle uses the kill handler, which acts only for EnemyType.Normal.
        ActionController.OnLeaveBossBattle += OnMonsterBeKilled;
        ActionController.OnMonsterGenerated += OnMonsterGenerated;

        //跟時間有關的都綁定這個
        InGameTimer.TimeUpdateEvent += TimeUpdateEvent;
    }

    /// <summary>
    /// 當腳本關閉時執行
    /// </summary>
    void OnDisable()
    {
        ActionController.OnMonsterBeKilled -= OnMonsterBeKilled;
        ActionController.OnLeaveBossBattle -= OnMonsterBeKilled;
        ActionController.OnMonsterGenerated -= OnMonsterGenerated;
        InGameTimer.TimeUpdateEvent -= TimeUpdateEvent;
    }

    /// <summary>
    /// 當怪物生成時執行
    /// </summary>
    /// <param name="type">怪物種類</param>
    private void OnMonsterGenerated(EnemyType type)
    {
        //只有一般怪會開始產生弱點(提昇體驗度)
        if (type == EnemyType.Normal)
        {
            isGenerate = true;
        }
    }

    /// <summary>
    /// 當戰鬥結束或離開時執行
    /// </summary>
    private void OnMonsterBeKilled(EnemyType type)
    {
        //只有一般怪會開始產生弱點(提昇體驗度)
        if (type == EnemyType.Normal)
        {
            // Every moving point is ended, which pushes each one back to the pool.
            isGenerate = false;
            StopAllWeakPoints();
        }
    }

    /// <summary>
    /// 當時間更新時執行
    /// </summary>
    private void TimeUpdateEvent()
    {
        if (isGenerate)
        {
            // The roll is in [0, 1], so the 2 returned for a forced weak point always passes, and
            // only the count cap limits spawning.
            if (Random.Range(0f, 1f) <= GetProbability() && WeakPointCount < GameSetting.MaxWeakPointCount)
            {
                GenerateWeakPoint();
            }
        }
    }

    /// <summary>
    /// 取得使用中的弱點數量
    /// </summary>
    public int WeakPointCount
    {
        // Pooled objects are still in weakPointList, so 5 tracked with 3 pooled means 2 active.
        get { return weakPointList.Count - usableWeakPointObject.Count; }
    }

    /// <summary>
    /// 產生弱點
    /// </summary>
    public void GenerateWeakPoint()
    {
        Vector3 position = GetFocusPoint();
        GameObject weakPoint;

        if (usableWeakPointObject.Count > 0)
        {
            weakPoint = usableWeakPointObject.Pop();
            // A pooled object destroyed while waiting reads as null; that entry is dropped and a
            // new instance is made instead.
            if(weakPoint != null)
            {
                weakPoint.transform.localScale = GetSize() * Vector3.one;
                weakPoint.transform.position = position;
                // Activation fires the handler's OnEnable, which starts its timer and first target
                // from here, so position and scale are set first.
                weakPoint.SetActive(true);
                return;
            }
        }

        // A new instance is added to the list but never pushed to the pool until it ends.
        // Made at the position, so its OnEnable start begins the path from there.
        weakPoint = Instantiate(Resources.Load("Prefab/Effect/WeakPointFocus") as GameObject, position, Quaternion.identity, transform);
        // Registering makes the point visible to WeakPointCount and StopAllWeakPoints.
        weakPointList.Add(weakPoint.GetComponent<WeakPointHandler>());
        weakPoint.transform.localScale = GetSize() * Vector3.one;
    }

    /// <summary>
    /// 取得弱點產生機率
    /// </summary>
    public float GetProbability()
    {
        if (DataCenter.Instance.ActiveForceWeakPoint)
        {
            return 2f;
        }

        int currentRound = DataCenter.Instance.CurrentStage.CurrentRound;

        // x / 10 is integer division, so the value steps every 10 rounds: round 57 gives 0.25 × (1
        // − 5 × 0.04) = 0.2, and the floor at round 200 is 0.05. The artifact modifier adds a
        // quarter of its value, capped at 0.8.
        System.Func<int, float> calculation = x => 0.25f * (1f - (x / 10) * 0.04f);
        float min = calculation(200);
        float max = 0.8f;
        return Calculation.Clamp(calculation(currentRound) + DataCenter.Instance.ArtifactEffect.WeakPointFrequencyModifier * 0.25f, min, max);
    }

    /// <summary>
    /// 取得弱點移動速度
    /// </summary>
    public float GetSpeed()
    {
        int currentRound = DataCenter.Instance.CurrentStage.CurrentRound;
        // Steps every 5 rounds: round 57 gives 11 × 0.08 = 0.88, capped at 3.2; rounds 0–4 give 0,
        // and a higher artifact modifier divides the speed down.
        System.Func<int, float> calculation = x => 1f * ((x / 5) * 0.08f);

        float min = 0f;
        float max = calculation(200);
        return Calculation.Clamp(calculation(currentRound) / (1 + DataCenter.Instance.ArtifactEffect.WeakPointSpeedModifier), min, max);
    }

    /// <summary>
    /// 取得弱點持續時間
    /// </summary>
    public float GetDuration()
    {
        int currentRound = DataCenter.Instance.CurrentStage.CurrentRound;
        // Round 57 gives 7.5 × (1 − 5 × 0.03) = 6.375 seconds, with a floor of 3.0 at round 200.
        System.Func<int, float> calculation = x => 7.5f * (1f - (x / 10) * 0.03f);

        float min = calculation(200);
        float max = 10f;
        return Calculation.Clamp(calculation(currentRound), min, max);
    }

    /// <summary>
    /// 取得弱點大小
    /// </summary>
    public float GetSize()
    {
        int currentRound = DataCenter.Instance.CurrentStage.CurrentRound;
        // Round 57 gives 0.8, with a floor of 0.4 at round 150; the artifact modifier is added
        // before the cap of 1.
        System.Func<int, float> calculation = x => 1f * (1f - (x / 10) * 0.04f);

        float min = calculation(150);
        float max = 1f;
        return Calculation.Clamp(calculation(currentRound) + DataCenter.Instance.ArtifactEffect.WeakPointAreaModifier * 1f, min, max);
    }

    /// <summary>
    /// 取得弱點移動半徑
    /// </summary>
    public float GetRadius()
    {
        return 1.5f;
    }

    /// <summary>
    /// 新增可使用的弱點物件
    /// </summary>
    /// <param name="weakPoint">弱點物件</param>
    public void AddUsableWeakPointObject(GameObject weakPoint)
    {
        // Deactivating stops the point's Update until GenerateWeakPoint reactivates it.
        weakPoint.SetActive(false);
        usableWeakPointObject.Push(weakPoint);
    }

    /// <summary>
    /// 移除弱點
    /// </summary>
    /// <param name="handler">弱點</param>
    public void RemoveWeakPoint(WeakPointHandler handler)
    {
        // Called from a handler's OnDestroy; a handler that is not in the list is ignored.
        if (weakPointList.Contains(handler))
        {
            weakPointList.Remove(handler);
        }
    }

    public void StopAllWeakPoints()
    {
        for (int i = 0; i < weakPointList.Count; i++)
        {
            // Only moving points are ended, so points already in the pool are not pushed a second
            // time.
            if(weakPointList[i].IsMoving)
            {
                weakPointList[i].EndWeakPoint();
            }
        }
    }

    /// <summary>
    /// 取得隨機位置
    /// </summary>
    /// <returns></returns>
    public Vector3 GetFocusPoint()
    {
        // The integer Range excludes its max, so the index is 0 or 1, and the point falls
        // uniformly inside the chosen circle.
        int index = Random.Range(0, pointList.Length);
        return (Random.insideUnitCircle * radiusList[index]) + pointList[index];
    }
}
