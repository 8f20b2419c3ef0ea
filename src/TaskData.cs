/*
 * Holds a task and its steps in order. The write-only Step setter takes step ids, looks each one
 * up in DataCenter.TaskStepDic and replaces the whole list, so that lookup must be filled before a
 * task's steps are assigned.
 */
using System.Collections.Generic;

public class TaskData
{
    private List<TaskStep> stepList;
    
    public int Id { get; set; }

    public string Title { get; set; }

    public string Icon { get; set; }

    public string Name { get; set; }
    public string Description { get; set; }

    public List<TaskStep> StepList { get { return stepList; } private set { stepList = value; } }

    public List<int> Step
    {
        set
        {
            stepList = new List<TaskStep>();
            for (int n = 0; n < value.Count; n++)
            {
                stepList.Add(DataCenter.TaskStepDic[value[n]]);
            }
        }
    }
}

/// <summary>
/// Holds one step's text, shortcut, icon and target value; TaskData refers to it by id.
/// </summary>
public class TaskStep
{
    public int Id { get; set; }
    public string Description { get; set; }
    public string ShortCut { get; set; }
    public string Icon { get; set; }

    public int Target { get; set; }

    public string DescriptionVariable { get; set; }
    public bool VariableLocalization { get; set; }
}
