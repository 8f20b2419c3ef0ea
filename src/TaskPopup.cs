using System.Collections;
using System.Text;
using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a beginner task (TaskHandler's TaskInfo under "info"): its name, description, icon, its
/// steps with the current one's progress, and a bar over the whole task. When a step has just
/// been finished, the confirm button runs the task's completion callback (TaskHandler.Next).
/// </summary>
public class TaskPopup : SimplePopup
{
    [SerializeField]
    protected TextMeshProUGUI stepsText;
    [SerializeField]
    protected ProgressBar taskProgress;

    private static SpriteReference sprites;

    static bool showing;

    /// <summary>
    /// True while a task popup is open; one destroyed with its scene is not.
    /// </summary>
    public static bool IsShowing { get { return showing && Instance != null; } private set { showing = value; } }

    public static TaskPopup Instance { get; private set; }

    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/TaskImages");
            }
            return sprites;
        }
    }

    protected override void InitPopup()
    {
        Instance = this;
        IsShowing = true;
        TaskInfo info = (TaskInfo)parameters["info"];
        TaskData task = DataCenter.TaskDic[info.Id];
        parameters[PopupProperty.Title] = task.Title;
        parameters[PopupProperty.Description] = task.Description;
        parameters[PopupProperty.Image] = Sprites.GetSpriteByName(task.Icon);
        MethodVoid completed = info.CompletedCallBack;
        parameters[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", completed == null ? (System.Action)null : () => completed());
        base.InitPopup();

        StringBuilder steps = new StringBuilder();
        float done = 0f;
        for (int i = 0; i < task.StepList.Count; i++)
        {
            TaskStep step = task.StepList[i];
            string variable = step.VariableLocalization ? Language.Get(step.DescriptionVariable, "Game") : step.DescriptionVariable;
            string line = string.Format(Language.Get(step.Description, "Game"), variable);
            if (i < info.CurrentStep || (i == info.CurrentStep && info.CurrentProgress >= step.Target))
            {
                steps.AppendLine("[x] " + line);
                done += 1f;
            }
            else if (i == info.CurrentStep)
            {
                steps.AppendLine("[ ] " + line + " " + info.CurrentProgress + "/" + step.Target);
                done += (float)info.CurrentProgress / step.Target;
            }
            else
            {
                steps.AppendLine("[ ] " + line);
            }
        }
        stepsText.text = steps.ToString().TrimEnd();
        taskProgress.UpdateProgress(done / task.StepList.Count, Language.Get(task.Name, "Game"));
    }

    /// <summary>
    /// Shows new task state in the open popup.
    /// </summary>
    public void UpdateInfo(Hashtable info)
    {
        parameters["info"] = info["info"];
        InitPopup();
    }

    protected override void OnDisable()
    {
        IsShowing = false;
        if (Instance == this)
        {
            Instance = null;
        }
        base.OnDisable();
    }
}
