/*
 * Runs an artifact draw: the player taps to charge an orb, and once the charge passes its maximum,
 * the artifact is bought and a timed reveal plays. OnEnable pauses game sound and loops the draw
 * music, and InitPopup resets the charge and shows the orb. StartSpin buys the artifact through
 * ActionController, spawns rarity effects and starts two timers. At 1.757, SpinResultHandler is
 * handed the result for the lighting, and at 2.067 for the reveal. OnSpinEnd from that handler
 * closes the popup, which stops the music, resumes game sound and destroys the spawned effects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CalviNor;

public class SpinPopup : SimplePopup
{
    [SerializeField]
    private Transform[] orkoHands;

    [SerializeField]
    protected GameObject description;

    [SerializeField]
    protected GameObject backButton;

    [SerializeField]
    private GameObject orbEffect;

    protected bool isPlaying;

    private ArtifactData spinResult;

    private AdvanceAudioSource audioSource;

    private AudioClip tapSfx;

    private float currentChargeValue;

    private bool charge;

    /// <summary>
    /// chargeValue is above maxChargeValue, so the first tap already passes the maximum: 0 + 200
    /// &gt; 100 triggers the draw.
    /// </summary>
    private float chargeValue = 200;

    private float maxChargeValue = 100;

    private List<GameObject> rarityEffect = new List<GameObject>();

    protected Timer lightingTimer = new Timer(1.757f);

    protected Timer spinResultTimer = new Timer(2.067f);

    protected virtual void OnEnable()
    {
        PluginWrapper.Instance.PauseGameSound();

        if (GameSave.MusicOn)
        {
            AudioClip bgm = Resources.Load<AudioClip>("Audio/SpinArtifactBGM");
            // The looping source is created on the first opening and replayed on later ones. With
            // music off, no source is made.
            if (audioSource == null)
            {
                audioSource = Singleton<SoundManager>.Instance.Loop(bgm);
            }
            else
            {
                audioSource.Play();
            }
        }

        // isPlaying is cleared only here, so a draw can start at most once per enable.
        isPlaying = false;
        backButton.SetActive(true);
        description.SetActive(true);
    }

    protected override void InitPopup()
    {
        base.InitPopup();

        orbEffect.SetActive(true);
        currentChargeValue = 0f;
    }

    public override void PopupDidShow()
    {
        base.PopupDidShow();
    }

    public override void Close()
    {
        base.Close();

        // The click sound plays on every close, including the one triggered by OnSpinEnd.
        Singleton<SoundManager>.Instance.Play("UIButtonClick", false);

        SceneInstance<SpinResultHandler>.Instance.Close();

        if (audioSource != null)
        {
            audioSource.Stop();
        }
        PluginWrapper.Instance.ResumeGameSound();

        foreach (GameObject effect in rarityEffect)
        {
            Destroy(effect);
        }
    }

    private void Start()
    {
        // These subscriptions run once in the object's lifetime, not per opening.
        SceneInstance<SpinResultHandler>.Instance.OnSpinEnd += Close;

        spinResultTimer.OnTimeIsUp += ShowResult;
        lightingTimer.OnTimeIsUp += ShowLighting;
    }

    public void Charge()
    {
        if (tapSfx == null)
        {
            tapSfx = Resources.Load<AudioClip>("Audio/SwordAttack0");
        }

        Singleton<SoundManager>.Instance.Play(tapSfx);

        FillFollower effect = GetComponentInChildren<FillFollower>();
        if (effect != null)
        {
            effect.SpawnEffect();
        }

        currentChargeValue += chargeValue;
        if (currentChargeValue > maxChargeValue)
        {
            // The ratio is passed before clamping. For example, 200 / 100 passes 2.
            GetComponent<SpinEffect>().ApplyEffect(currentChargeValue / maxChargeValue);
            currentChargeValue = maxChargeValue;

            // Further taps still add charge, play the sound and spawn the tap effect, but
            // StartSpin ignores them through isPlaying.
            StartSpin();
        }
        else
        {
            GetComponent<SpinEffect>().ApplyEffect(currentChargeValue / maxChargeValue);
        }
    }

    public virtual void StartSpin()
    {
        if (isPlaying == false)
        {
            isPlaying = true;

            if (GameSave.SfxOn)
            {
                AudioClip startSfx = Resources.Load<AudioClip>("Audio/ArtifactDraw");
                Singleton<SoundManager>.Instance.Play(startSfx);
            }

            spinResult = SceneInstance<ActionController>.Instance.PurchaseArtifact();

            // The rarity of the bought artifact selects the effect prefabs. A background effect
            // named "na" means none is spawned.
            ArtifactRarityData rarityData = DataCenter.ArtifactRarityDic[spinResult.Rarity];
            
            // One effect is spawned per hand, so orkoHands needs at least two entries.
            rarityEffect.Add(ReuseableObjectManager.Instantiate("Prefab/Effect/SpinEffect/" + rarityData.OrkoEffect, orkoHands[0]));
            rarityEffect.Add(ReuseableObjectManager.Instantiate("Prefab/Effect/SpinEffect/" + rarityData.OrkoEffect, orkoHands[1]));
            if (!rarityData.BgEffect.Equals("na"))
            {
                rarityEffect.Add(ReuseableObjectManager.Instantiate("Prefab/Effect/SpinEffect/" + rarityData.BgEffect, this.transform));
            }

            // Both timers are reset before starting, so a later draw counts from zero again.
            spinResultTimer.Reset();
            spinResultTimer.StartTimer();

            lightingTimer.Reset();
            lightingTimer.StartTimer();

            backButton.SetActive(false);
            description.SetActive(false);
        }
    }

    protected virtual void ShowLighting(int timerId)
    {
        SceneInstance<SpinResultHandler>.Instance.ShowLighting(spinResult);
    }

    protected virtual void ShowResult(int timerId)
    {
        SceneInstance<SpinResultHandler>.Instance.ShowResult(spinResult);
        orbEffect.SetActive(false);
        GetComponent<SpinEffect>().Reset();
    }

    public override void BackAction()
    {
        // Back is ignored during a draw. Otherwise, the orb and spin effect are reset before
        // closing.
        if (!isPlaying)
        {
            orbEffect.gameObject.SetActive(false);
            GetComponent<SpinEffect>().Reset();
            base.BackAction();
        }
    }

    protected enum SpinOrkoAnimation
    {
        idle,
        spin_1,
        spin_2,
        weapon_spin_2,
        weapon_idle
    }
}
