using Tacticsoft;
using UnityEngine;

/// <summary>
/// A table's data source: rows of tableViewCell, pooled by the table. Subclasses give the row
/// count and, where rows differ, their own cells.
/// </summary>
public abstract class TableViewBase : MonoBehaviour, ITableViewDataSource
{
    [SerializeField]
    protected TableView tableViewScript;

    [SerializeField]
    protected GameTableViewCell tableViewCell;

    public TableView TableViewScript
    {
        get { return tableViewScript; }
    }

    /// <summary>
    /// The table reloads from this source when it is set.
    /// </summary>
    protected virtual void OnEnable()
    {
        tableViewScript.dataSource = this;
    }

    protected virtual void OnDisable()
    {
    }

    public abstract int GetNumberOfRowsForTableView(TableView tableView);

    public virtual float GetHeightForRowInTableView(TableView tableView, int row)
    {
        return ((RectTransform)tableViewCell.transform).rect.height;
    }

    public virtual TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        GameTableViewCell cell = tableView.GetReusableCell(tableViewCell.reuseIdentifier) as GameTableViewCell;
        if (cell == null)
        {
            cell = Instantiate(tableViewCell);
        }
        cell.SetRowNumber(row);
        return cell;
    }

    /// <summary>
    /// Refreshes every row on screen.
    /// </summary>
    public void UpdateInformations()
    {
        foreach (TableViewCell cell in tableViewScript.GetAllCell())
        {
            GameTableViewCell gameCell = cell as GameTableViewCell;
            if (gameCell != null)
            {
                gameCell.UpdateInformations();
            }
        }
    }

    /// <summary>
    /// Refreshes what changes with the currencies (prices, buttons) on every row on screen.
    /// </summary>
    public void UpdateProgressiveInformations()
    {
        foreach (TableViewCell cell in tableViewScript.GetAllCell())
        {
            GameTableViewCell gameCell = cell as GameTableViewCell;
            if (gameCell != null)
            {
                gameCell.UpdateProgressiveInformations();
            }
        }
    }
}
