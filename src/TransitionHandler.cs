using CalviNor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 過場動畫控制角色
/// </summary>
public class TransitionHandler : SceneInstance<TransitionHandler>
{
    /// <summary>
    /// 轉場的Animator
    /// </summary>
    [SerializeField]
    private Animator stageTransition = null,
        bossTransition = null,
        bossFailTransition = null,
        speechRecognizationTransition = null;

    /// <summary>
    /// 技能名稱Image
    /// </summary>
    [SerializeField]
    private Image[] speechRecognizationSkillName = null;

    /// <summary>
    /// 過場動畫撥放完後執行之動作
    /// </summary>
    private MethodVoid stageTransitionCallback;

    /// <summary>
    /// 是否在撥放結束後停用該物件
    /// </summary>
    private bool isDeactivateStageTransition;


    #region 基礎函數

    /// <summary>
    /// 當腳本初始化時執行
    /// </summary>
    void Awake()
    {
        // The single instance is assigned in Awake, so other scripts can only reach it after this
        // object has woken.
        instance = this;
    }

    #endregion


    #region Stage 轉場

    /// <summary>
    /// 播放過場動畫從內至外
    /// </summary>
    /// <param name="isDeactivate">過場結束後是否要停用</param>
    /// <param name="callback">過場撥放完後執行之回撥函數</param>
    public void StartStageTransitionFadeIn(bool isDeactivate, MethodVoid callback = null)
    {
        // Only one callback is held at a time; a second start before the end overwrites the first
        // callback and deactivate flag.
        stageTransitionCallback = callback;
        isDeactivateStageTransition = isDeactivate;

        // No state is forced here, so the fade-in relies on the Animator's default state playing
        // when the object is activated.
        if (!stageTransition.gameObject.activeSelf)
        {
            stageTransition.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 播放過場動畫從外至內
    /// </summary>
    /// <param name="isDeactivate">過場結束後是否要停用</param>
    /// <param name="callback">過場撥放完後執行之回撥函數</param>
    public void StartStageTransitionFadeOut(bool isDeactivate, MethodVoid callback = null)
    {
        stageTransitionCallback = callback;
        isDeactivateStageTransition = isDeactivate;

        if (!stageTransition.gameObject.activeSelf)
        {
            stageTransition.gameObject.SetActive(true);
        }
        // A zero-length cross-fade jumps straight to the fade-out state instead of blending.
        stageTransition.CrossFade("fadeout", 0f);
    }

    /// <summary>
    /// 當過場動畫撥放結束時呼叫
    /// </summary>
    public void OnStageTransitionEnd()
    {   
        // Deactivation runs before the callback, so a callback that starts a new transition can
        // re-activate the object.
        if (isDeactivateStageTransition)
        {
            stageTransition.gameObject.SetActive(false);            
        }        

        if(stageTransitionCallback != null)
        {
            // Cleared before the call so a later end event does not repeat it, and a callback
            // that starts a new transition keeps its new callback.
            MethodVoid callback = stageTransitionCallback;
            stageTransitionCallback = null;
            callback();
        }        
    }

    #endregion


    #region Boss 轉場

    /// <summary>
    /// 播放Boss出現的過場動畫
    /// </summary>
    public void PlayBossTransition()
    {
        bossTransition.gameObject.SetActive(true);
    }

    /// <summary>
    /// 播放Boss挑戰失敗的過場動畫
    /// </summary>
    public void PlayBossFailTransition()
    {
        Singleton<SoundManager>.Instance.Play("BossFail", false);
        bossFailTransition.gameObject.SetActive(true);
    }

    
    #endregion


    #region 語音辨識技能

    /// <summary>
    /// 開始辨識技能
    /// </summary>
    public void Recording()
    {
        // The object is activated before each CrossFade because an inactive Animator does not play
        // states.
        if (!speechRecognizationTransition.gameObject.activeSelf)
        {
            speechRecognizationTransition.gameObject.SetActive(true);
        }        
        speechRecognizationTransition.CrossFade("Recording", 0f);
    }

    /// <summary>
    /// 辨識成功
    /// </summary>
    /// <param name="effectName">技能</param>
    public void RecordSuccess(Sprite effectName)
    {
        if (!speechRecognizationTransition.gameObject.activeSelf)
        {
            speechRecognizationTransition.gameObject.SetActive(true);
        }

        // Every name image gets the same sprite.
        foreach (Image skillName in speechRecognizationSkillName)
        {
            skillName.sprite = effectName;
        }

        speechRecognizationTransition.CrossFade("Successful", 0f);
    }

    /// <summary>
    /// 辨識失敗
    /// </summary>
    public void RecordFail()
    {
        if (!speechRecognizationTransition.gameObject.activeSelf)
        {
            speechRecognizationTransition.gameObject.SetActive(true);
        }
        speechRecognizationTransition.CrossFade("Fail", 0f);
    }

    /// <summary>
    /// 結束語音辨識轉場動畫
    /// </summary>
    public void EndSpeechTransition()
    {
        speechRecognizationTransition.gameObject.SetActive(false);
    }

    #endregion
}
