/*
 * Lets a main button reveal extra buttons, either on a second press within showDetectTimer's
 * window or by holding past holdDetectTimer, and collapses them again when showingTimer runs out.
 * Pointer events from each AdvanceButton drive three Timers, whose expiry callbacks call
 * ShowExtraButton or HideExtraButtons. showingButtonCount is the shared state: 1 means collapsed,
 * and any higher value means that many buttons from index 0 are shown. Subclasses decide through
 * GetActiveButtonCount how many extras appear.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CalviNor;

public abstract class MultiButton : MonoBehaviour
{
    [SerializeField]
    protected AdvanceButton[] buttons;

    protected bool isInit = false;

    protected Timer showingTimer = new Timer(1.5f);
    protected Timer showDetectTimer = new Timer(1f);
    protected Timer holdDetectTimer = new Timer(0.3f);

    /// <summary>
    /// Top button is default showing button, but might hide
    /// </summary>
    public bool AllowMultipleButton = true;

    /// <summary>
    /// Active button is the visible button
    /// </summary>
    protected abstract int GetActiveButtonCount();

    protected int showingButtonCount = 1; // 1 button is just main button

    public Button MainButton { get => buttons[0]; }

    protected virtual void Start()
    {
        isInit = true;
        for (int i = 0; i < buttons.Length; i++)
        {
            // Copied on each iteration so each lambda keeps its own index; capturing i would give
            // every listener the loop's final value, buttons.Length.
            var id = i;
            buttons[i].OnPointerDownEvent.AddListener((AdvanceButton sender) => { OnButtonClick(id); });
            buttons[i].OnPointerDownEvent.AddListener(OnButtonDown);
            buttons[i].OnPointerUpEvent.AddListener(OnButtonUp);
        }

        // Set to the full length first because HideExtraButtons only walks indices below
        // showingButtonCount, so this hides every extra button before dropping the count to 1.
        showingButtonCount = buttons.Length;
        HideExtraButtons();

        holdDetectTimer.OnTimeIsUp += OnHoldEnd;
        showingTimer.OnTimeIsUp += OnShowingEnd;
    }

    private void OnEnable()
    {
        // OnEnable runs before Start on the first enable, so collapsing is left to Start until
        // isInit is set.
        if (isInit)
        {
            showingButtonCount = buttons.Length;
            HideExtraButtons();
            // No need to stop counting
        }
    }

    private void OnDisable()
    {
        StopAllTimer();
    }

    protected virtual void OnButtonClick(int id)
    {
        if (buttons.Length > 1)
        {
            // A press while extras are shown resets showingTimer; otherwise a first press starts
            // showDetectTimer, and a second press while it still counts shows the extras.
            if (showingButtonCount > 1)
            {
                showingTimer.Reset();
            }
            else if (showDetectTimer.IsCounting)
            {
                ShowExtraButton();
                showDetectTimer.StopTimer();
            }
            else
            {
                showDetectTimer.Reset();
                showDetectTimer.StartTimer();
            }
        }
    }

    protected virtual void OnButtonDown(AdvanceButton sender)
    {
        // Holds are only timed while collapsed; if the pointer is still down when holdDetectTimer
        // fires, OnHoldEnd shows the extras.
        if (showingButtonCount == 1)
        {
            holdDetectTimer.Reset();
            holdDetectTimer.StartTimer();
        }
    }

    protected virtual void OnButtonUp(AdvanceButton sender)
    {
        holdDetectTimer.StopTimer();
    }

    protected virtual void OnHoldEnd(int id)
    {
        ShowExtraButton();
    }

    protected virtual void ShowExtraButton()
    {
        if (AllowMultipleButton == true)
        {
            var activeButton = GetActiveButtonCount();
            // One more than the active count, capped at the array: with 4 buttons and 2 active, 3
            // are shown, buttons 0 and 1 look active and button 2 looks inactive.
            showingButtonCount = Mathf.Min(activeButton + 1, buttons.Length);
            ShowButton(showingButtonCount);
            UpdateActiveButton(activeButton);

            showingTimer.Reset();
            showingTimer.StartTimer();
        }
    }

    protected virtual void OnShowingEnd(int id)
    {
        HideExtraButtons();
    }

    protected virtual void HideExtraButtons()
    {
        // Index 0, the main button, is never hidden.
        for (int i = 1; i < showingButtonCount && i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActive(false);
        }
        showingButtonCount = 1;
    }

    protected virtual void ShowButton(int count)
    {
        for (int i = 1; i < count && i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActive(true);
        }
    }

    protected virtual void UpdateActiveButton(int activeButton)
    {
        for (int i = 0; i < activeButton; i++)
        {
            buttons[i].SetApparenceActive(true);
        }

        for (int i = activeButton; i < showingButtonCount; i++)
        {
            buttons[i].SetApparenceActive(false);
        }
    }

    public virtual int UpdateActiveButton()
    {
        var activeButton = GetActiveButtonCount();
        UpdateActiveButton(activeButton);
        return activeButton;
    }

    public virtual void Refresh()
    {
        StopAllTimer();
        HideExtraButtons();
    }

    protected virtual void StopAllTimer()
    {
        showingTimer.StopTimer();
        showDetectTimer.StopTimer();
        holdDetectTimer.StopTimer();
    }
}
