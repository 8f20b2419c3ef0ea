using System.Collections;
using System.Collections.Generic;
using CalviNor;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The weapon spin: tapping charges it, and a spin spends the weapon points (up to 120 a spin, as
/// WeaponListHandler draws them) on the seeded weapon draw. The drawn weapons swirl in the result
/// ring (WeaponSpinResultHandler), whose result popup can spin again while points are left.
/// </summary>
public class WeaponSpinPopup : SpinPopup
{
    [SerializeField]
    protected SkeletonGraphic orko;

    /// <summary>
    /// Raised when the spinner is back in its first pose after the result popup opened; the
    /// result popup's buttons work from then on.
    /// </summary>
    public static event MethodVoid OnSetInitAnimComplete;

    protected List<WeaponData> spinResults = new List<WeaponData>();

    protected override void OnEnable()
    {
        base.OnEnable();
        WeaponSpinResultHandler.OnShowResultPopup += SetInitAnimation;
        WeaponSpinResultHandler.OnCloseResultPopup += OnCloseResultPopup;
        orko.AnimationState.SetAnimation(0, SpinOrkoAnimation.weapon_idle.ToString(), true);
    }

    protected override void OnDisable()
    {
        WeaponSpinResultHandler.OnShowResultPopup -= SetInitAnimation;
        WeaponSpinResultHandler.OnCloseResultPopup -= OnCloseResultPopup;
        base.OnDisable();
    }

    /// <summary>
    /// Draws the weapons at once (the levels are saved) and starts the show; nothing happens
    /// without weapon points or while a spin plays.
    /// </summary>
    public override void StartSpin()
    {
        if (isPlaying || DataCenter.Instance.WeaponPoint <= 0)
        {
            return;
        }
        isPlaying = true;
        Singleton<SoundManager>.Instance.Play("ArtifactDraw", false);
        spinResults = DrawWeapons();
        orko.AnimationState.SetAnimation(0, SpinOrkoAnimation.weapon_spin_2.ToString(), false);

        spinResultTimer.Reset();
        spinResultTimer.StartTimer();
        lightingTimer.Reset();
        lightingTimer.StartTimer();

        backButton.SetActive(false);
        description.SetActive(false);
    }

    /// <summary>
    /// One entry per level gained, read from the saved levels around WeaponListHandler's draw.
    /// </summary>
    protected List<WeaponData> DrawWeapons()
    {
        Dictionary<int, int> before = new Dictionary<int, int>();
        foreach (int id in DataCenter.WeaponDataDic.Keys)
        {
            before[id] = GameSave.GetWeaponLevel(id);
        }
        WeaponListHandler.Instance.DrawWeapon(0);
        List<WeaponData> results = new List<WeaponData>();
        foreach (KeyValuePair<int, int> level in before)
        {
            for (int n = level.Value; n < GameSave.GetWeaponLevel(level.Key); n++)
            {
                results.Add(DataCenter.WeaponDataDic[level.Key]);
            }
        }
        return results;
    }

    protected override void ShowLighting(int timerId)
    {
        WeaponSpinResultHandler.Instance.ShowLighting();
    }

    protected override void ShowResult(int timerId)
    {
        WeaponSpinResultHandler.Instance.ShowResult(spinResults);
        GetComponent<SpinEffect>().Reset();
    }

    void SetInitAnimation()
    {
        TrackEntry initAnimation = orko.AnimationState.SetAnimation(0, SpinOrkoAnimation.idle.ToString(), false);
        orko.AnimationState.AddAnimation(0, SpinOrkoAnimation.weapon_idle.ToString(), true, 0f);
        StartCoroutine(InitAnimationPlayed(initAnimation.Animation.Duration));
    }

    IEnumerator InitAnimationPlayed(float duration)
    {
        yield return new WaitForSeconds(duration);
        if (OnSetInitAnimComplete != null)
        {
            OnSetInitAnimComplete();
        }
    }

    /// <summary>
    /// Spin again (or done): the popup is ready for the next charge.
    /// </summary>
    void OnCloseResultPopup()
    {
        isPlaying = false;
        backButton.SetActive(true);
        description.SetActive(true);
    }
}
