/*
 * Shows a clickable egg under this object on days chosen by a seed built from server time and the
 * egg's id, and hides it once collected. Start checks visibility, then checks again on every
 * server time update and new day. Show loads the egg prefab once and wires its click to Collect.
 * Collect marks the id in the manager and plays the particle, and the particle-end callback hides
 * this object.
 */
using System;
using UnityEngine;
using Parse;
using DG.Tweening;
using CalviNor;
using UnityEngine.UI;
using Facebook.Unity;
using Random = UnityEngine.Random;
using static UnityEngine.Resources;
using static UnityEngine.UI.Button;
using TMPro;

public class UIEasterEgg : MonoBehaviour
{
    static int seedOffset = 5;

    GameObject eggInstance;
    UIEasterEggGraphics eggGraphics;
    [SerializeField]
    public int id = -1;

    int randomNumberChosen = -1;

    void Start()
    {
        HandleShouldShow();

        InGameTimer.OnServerTimeUpdated += OnServerTimeUpdated;
        InGameTimer.OnNewDay += OnNewDay;
    }

    void Collect()
    {
        UIEasterEggManager.Instance.SetEasterEggCollected(id, true);
        eggGraphics.Collect();
    }

    void OnParticleEnd()
    {
        Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // The prefab is built only on the first Show. Later calls just reactivate the object and
        // keep the same skin.
        if (eggInstance==null)
        {
            eggInstance = Instantiate(Resources.Load<GameObject>("UIEasterEgg/EasterEggUI"));
            eggInstance.transform.SetParent(gameObject.transform, false);

            eggGraphics = eggInstance.GetComponent<UIEasterEggGraphics>();
            eggGraphics.Init(GetRandomSeed());
            eggGraphics.RegisterOnParticleEnd(OnParticleEnd);
            eggGraphics.AddListener(() => { Collect(); });
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    protected virtual bool ShouldShow()
    {
        // A server time of -1 means it is not known yet, so the egg stays hidden.
        if (InGameTimer.ServerTime == -1) return false;

        int showChance = 0;
        int percentage = Calculation.UnityRandomWithSeed(GetRandomSeed(), 0, 100);

        return percentage < showChance;
    }

    int GetRandomSeed()
    {
        // Seconds become whole UTC days: 172800 gives day 2, and with id 3 the seed is 2*4+5 = 13.
        // Each egg gets the same roll all day, and different ids get different seeds.
        int UTCday = InGameTimer.ServerTime / 3600 / 24;
        int seed = (UTCday) * (id + 1) + seedOffset;

        return seed;
    }

    protected virtual void HandleShouldShow()
    {
        var collected = UIEasterEggManager.Instance.GetEasterEggCollected(id);

        if (collected)
        {
            Hide();
        }
        else
        {
            if (ShouldShow())
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
    }

    private void OnDestroy()
    {
        InGameTimer.OnServerTimeUpdated -= OnServerTimeUpdated;
        InGameTimer.OnNewDay -= OnNewDay;
    }

    private void OnServerTimeUpdated(int currentTime)
    {
        HandleShouldShow();
    }

    private void OnNewDay(DateTime date)
    {
        HandleShouldShow();
    }
}
