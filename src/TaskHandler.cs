/*
 * Runs the tutorial task chain. It reads the saved task index, walks through that task's steps,
 * and counts game events from ActionController toward each step's target. The step Id picks which
 * event counts: Ids 0 and 2 copy the main currency total, 6 copies the relic total, 1 adds hero
 * 0's upgrade amounts, and 3, 4, 5 and 7 add one per purchase, skill upgrade, skill use or
 * artifact purchase. When a step's target is reached, a TaskInfo snapshot goes to the task popup
 * with Next as its callback. After the last of four tasks, the handler destroys itself.
 */
using System;
using System.Collections;
using CalviNor;
using CalviNor.UIAnimation;
using UnityEngine;

/// <summary>
/// A progress snapshot packed into the popup's Hashtable under "info"; CompletedCallBack is what
/// the popup receives to move on.
/// </summary>
public class TaskInfo
{
    public int Id;
    public int CurrentStep;
    public int CurrentProgress;
    public MethodVoid CompletedCallBack;
}

public class TaskHandler : SceneInstance<TaskHandler>
{
    public const int TotalTask = 4;
    [SerializeField]
    protected ProgressBar previewBar;
    [SerializeField]
    private UITweenFadeCrossAnimation transition;
    private bool isShown;
    protected TaskData currentTask;
    protected TaskStep currentStep;
    protected int currentTaskIndex;
    protected int currentStepIndex;
    protected int currentProgress;
    protected bool isChecking;
    public event MethodIntInt OnTaskUpdate;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        ActionController.OnMainCurrencyIncreased += OnMainCurrencyIncreased;
        ActionController.OnRelicsIncreased += OnRelicsIncreased;
        ActionController.OnHeroPurchased += OnHeroPurchased;
        ActionController.OnArtifactPurchased += OnArtifactPurchased;
        ActionController.OnActiveSkillUpgraded += OnActiveSkillUpgraded;
        ActionController.OnActiveSkillUsed += OnActiveSkillUsed;
        ActionController.OnHeroUpgraded += OnHeroUpgraded;
    }

    void OnDisable()
    {
        ActionController.OnMainCurrencyIncreased -= OnMainCurrencyIncreased;
        ActionController.OnRelicsIncreased -= OnRelicsIncreased;
        ActionController.OnHeroPurchased -= OnHeroPurchased;
        ActionController.OnArtifactPurchased -= OnArtifactPurchased;
        ActionController.OnActiveSkillUpgraded -= OnActiveSkillUpgraded;
        ActionController.OnActiveSkillUsed -= OnActiveSkillUsed;
        ActionController.OnHeroUpgraded -= OnHeroUpgraded;
    }

    void OnMainCurrencyIncreased(double amount)
    {
        // The first currency gain fades the panel in, even if no step is being checked.
        if (!isShown)
        {
            transition.FadeIn();
            isShown = true;
        }
        if (isChecking)
        {
            if (currentStep.Id == 0 || currentStep.Id == 2)
            {
                // The step tracks the total held, not the amount gained; the double is cut to an
                // int.
                currentProgress = (int)DataCenter.Instance.MainCurrency;
                UpdateProgress();
            }
        }
    }

    void OnHeroUpgraded(int id, int amount)
    {
        // Only upgrades of hero id 0 count, and by the upgrade amount, not by one.
        if (isChecking && currentStep.Id == 1 && id == 0)
        {
            currentProgress += amount;
            UpdateProgress();
        }
    }

    void OnHeroPurchased(int heroId)
    {
        if (isChecking && currentStep.Id == 3)
        {
            currentProgress += 1;
            UpdateProgress();
        }
    }

    void OnActiveSkillUpgraded(int skillId)
    {
        if (isChecking && currentStep.Id == 4)
        {
            currentProgress += 1;
            UpdateProgress();
        }
    }

    void OnActiveSkillUsed(int skillId)
    {
        if (isChecking && currentStep.Id == 5)
        {
            currentProgress += 1;
            UpdateProgress();
        }
    }

    void OnRelicsIncreased(long amount)
    {
        if (isChecking && currentStep.Id == 6)
        {
            currentProgress = (int)DataCenter.Instance.Relics;
            UpdateProgress();
        }
    }

    void OnArtifactPurchased(int artifactId)
    {
        if (isChecking && currentStep.Id == 7)
        {
            currentProgress += 1;
            UpdateProgress();
        }
    }


    // Use this for initialization
    void Start()
    {
        currentTaskIndex = GameSave.TaskTutorial;
        // A saved index of -1 or 4 and above means the tasks are done, so the handler removes
        // itself.
        if (currentTaskIndex < TotalTask && currentTaskIndex != -1)
        {
            // The panel starts visible only from the second task on; for task 0 it waits for the
            // first currency gain.
            if (GameSave.TaskTutorial > 0 && !isShown)
            {
                isShown = true;
                transition.FadeIn();
            }
            currentTask = DataCenter.TaskDic[currentTaskIndex];
            // The chain always resumes at step 0 of the saved task, with progress at 0.
            currentStepIndex = 0;
            currentStep = currentTask.StepList[currentStepIndex];
            isChecking = true;
            RefreshUI();

        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void UpdateProgress()
    {
        RefreshUI();
        // Reaching the target stops checking, so later events are ignored until Next turns
        // checking back on. OnTaskUpdate is therefore not raised for the update that completes a
        // step.
        if (currentProgress >= currentStep.Target)
        {
            isChecking = false;
            OnStepCompleted();
        }

        if (isChecking && OnTaskUpdate != null)
            OnTaskUpdate(currentStepIndex, currentProgress);
    }

    public void RefreshUI()
    {
        // Shows progress as a fraction and as text, for example 3 of 5 gives 0.6 and
        // "shortcut\n3/5".
        previewBar.UpdateProgress(((float)currentProgress) / currentStep.Target, currentStep.ShortCut + "\n" + currentProgress + "/" + currentStep.Target);
    }

    public void OnStepCompleted()
    {
        // Next is not called here; it goes to the popup as the completion callback.
        ShowProgress(Next);
    }

    public void Next()
    {
        currentStepIndex++;
        // Moving past the last step starts the next task at step 0 and shows its popup with no
        // callback. After task index 3, the handler is destroyed.
        if (currentStepIndex >= currentTask.StepList.Count)
        {
            currentTaskIndex++;
            if (currentTaskIndex < TotalTask)
            {
                currentTask = DataCenter.TaskDic[currentTaskIndex];
                currentStepIndex = 0;
                currentStep = currentTask.StepList[currentStepIndex];
                currentProgress = 0;
                RefreshUI();
                isChecking = true;
                ShowProgress();
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            currentStep = currentTask.StepList[currentStepIndex];
            currentProgress = 0;
            RefreshUI();
            isChecking = true;
        }
    }

    public void ShowProgress()
    {
        ShowProgress(null);
    }

    public void ShowProgress(MethodVoid callback)
    {
        TaskInfo info = new TaskInfo();
        info.Id = currentTask.Id;
        info.CurrentStep = currentStepIndex;
        info.CurrentProgress = currentProgress;
        info.CompletedCallBack = callback;

        // An open task popup is updated in place; otherwise a new popup is queued with the task
        // popup prefab.
        if (TaskPopup.IsShowing)
        {
            Hashtable table = new Hashtable();
            table["info"] = info;
            TaskPopup.Instance.UpdateInfo(table);
        }
        else
        {
            Hashtable table = new Hashtable();
            table["info"] = info;
            table[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.TaskPopup);
            PopupManager.Instance.AddPopupToQueueAndShow(table);
        }
    }
}
