using System.Collections.Generic;
using System.Linq;
using Evmevan;
using CalviNor;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 弱點處理
/// </summary>
public class WeakPointHandler : MonoBehaviour
{
    /// <summary>
    /// 移動中
    /// </summary>
    private bool isMoving;
    public bool IsMoving
    {
        get { return isMoving; }
    }

    [SerializeField]
    private List<SkinSetting> skinSettings = null;
    /// <summary>
    /// 移動起始點
    /// </summary>
    private Vector3 fromPosition;

    /// <summary>
    /// 移動的目標點
    /// </summary>
    private Vector3 targetPosition;

    /// <summary>
    /// 弱點計時器
    /// </summary>
    private Timer weakpointTimer;
    public Timer WeakpointTimer
    {
        get
        {
            if(weakpointTimer == null)
            {
                // The 7.5 s here is only the initial duration. StartWeakPoint resets it from
                // GetDuration each time.
                weakpointTimer = new Timer(7.5f);
                weakpointTimer.OnTimeIsUp += EndWeakPoint;
            }
            return weakpointTimer;
        }
    }

    /// <summary>
    /// 計數
    /// </summary>
    private float count;

    /// <summary>
    /// 速度增加量
    /// </summary>
    private float modifier = 1f;

    /// <summary>
    /// 當腳本或物體進入啟用狀態時執行
    /// </summary>
    void OnEnable()
    {
        // Re-enabling a pooled object is what restarts it. The generator only calls
        // SetActive(true).
        StartWeakPoint();
    }

    /// <summary>
    /// 當腳本或物體進入休眠狀態時執行
    /// </summary>
    void OnDisable()
    {
        
    }

    void OnDestroy()
    {
        Localization.LocalizeUpdate -= Localize;

        // Drops this handler from the generator's list so the active count stays right.
        WeakPointGenerator.Instance.RemoveWeakPoint(this);
    }

    void Start()
    {
        Localize();
        Localization.LocalizeUpdate += Localize;
    }

    /// <summary>
    /// 開始弱點
    /// </summary>
    public void StartWeakPoint()
    {
        // The guard stops a second start from resetting the timer and path while the point is
        // already moving.
        if (!isMoving)
        {
            isMoving = true;
            WeakpointTimer.Reset(WeakPointGenerator.Instance.GetDuration());
            WeakpointTimer.StartTimer();
            Refresh();
        }
    }

    /// <summary>
    /// 結束弱點
    /// </summary>
    public void EndWeakPoint()
    {
        EndWeakPoint(0);
    }

    private void EndWeakPoint(int timerId)
    {
        isMoving = false;
        WeakpointTimer.StopTimer();
        // The generator deactivates the object and pushes it to the pool.
        WeakPointGenerator.Instance.AddUsableWeakPointObject(gameObject);
    }

    public void OnMouseDown()
    {
        // The point goes back to the pool, then the tap counts as a weak-point attack; a kill's
        // StopAllWeakPoints then finds it ended and does not pool it twice.
        EndWeakPoint(0);
        ActionController.Instance.TapAttack(AttackType.WeakPoint, true);
    }

    /// <summary>
    /// 當物件被更新時執行
    /// </summary>
    void Update()
    {
        if (isMoving)
        {
            // modifier = speed / distance, so count goes from 0 to 1 in distance / speed seconds,
            // and world speed stays the same on every leg. Distance 2 at speed 0.8 takes 2.5 s.
            count += Time.deltaTime * modifier;
            transform.position = Vector3.Lerp(fromPosition, targetPosition, count);

            if (count >= 1.0f)
            {
                Refresh();
            }
        }
    }

    /// <summary>
    /// 換下個目標點
    /// </summary>
    private void Refresh()
    {
        fromPosition = transform.position;
        // The next target is a random point within GetRadius of weakPointCenterPosition.
        targetPosition = (Random.insideUnitCircle * WeakPointGenerator.Instance.GetRadius()) + WeakPointGenerator.weakPointCenterPosition;
        modifier = 1f / Vector3.Distance(fromPosition, targetPosition) * WeakPointGenerator.Instance.GetSpeed();
        count = 0f;
    }

    /// <summary>
    /// 在地化更新
    /// </summary>
    private void Localize()
    {
        LanguageCode currentLanguage = Language.CurrentLanguage();
        SkeletonGraphic skeleton = GetComponentInChildren<SkeletonGraphic>();

        // ToDictionary throws if two settings share a language code. A language with no entry
        // keeps the current skin.
        Dictionary<string, string> skinDic = skinSettings.ToDictionary(o => o.code.ToString(), x => x.skinName);

        //依現在語言去切換Skin
        if (skinDic.ContainsKey(currentLanguage.ToString()))
        {
            skeleton.Skeleton.SetSkin(skinDic[currentLanguage.ToString()]);
        }
    }
}
