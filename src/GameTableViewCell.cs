/*
 * Base for game table cells: setting a row number stores it, then calls UpdateInformations and
 * then UpdateProgressiveInformations, in that order.
 */
using Tacticsoft;

public abstract class GameTableViewCell : TableViewCell
{
    public int RowNumber { get; protected set; }

    public override void SetRowNumber(int rowNumber)
    {
        RowNumber = rowNumber;
        UpdateInformations();
        UpdateProgressiveInformations();
    }

    public abstract void UpdateProgressiveInformations();

    public abstract void UpdateInformations();
}
