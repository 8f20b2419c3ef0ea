// Stands in for Tacticsoft's TableView (as modified for the game: GetAllCell, TableViewCell with
// SetRowNumber): ReloadData asks the data source for the row count, each row's height and cell,
// and puts every row's cell under the table (there is no viewport here, so all rows are built).
// Cells of the previous load go to a pool by reuseIdentifier for GetReusableCell.
using System.Collections.Generic;
using UnityEngine;

namespace Tacticsoft
{
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);
        float GetHeightForRowInTableView(TableView tableView, int row);
        TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    }

    public class TableViewCell : MonoBehaviour
    {
        public virtual string reuseIdentifier { get { return GetType().Name; } }
        public virtual void SetRowNumber(int rowNumber) { }
    }

    public class TableView : MonoBehaviour
    {
        ITableViewDataSource m_dataSource;
        bool m_requiresReload;
        float m_scrollY, m_contentHeight;
        readonly List<TableViewCell> m_cells = new List<TableViewCell>();
        readonly Dictionary<string, List<TableViewCell>> m_reusable = new Dictionary<string, List<TableViewCell>>();

        /// <summary>Setting a data source reloads the table on its next Update.</summary>
        public ITableViewDataSource dataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; m_requiresReload = true; }
        }

        public void ReloadData()
        {
            m_requiresReload = false;
            foreach (TableViewCell c in m_cells) if (c != null) StoreReusable(c);
            m_cells.Clear();
            m_contentHeight = 0;
            if (m_dataSource == null) return;
            int rows = m_dataSource.GetNumberOfRowsForTableView(this);
            for (int row = 0; row < rows; row++)
            {
                m_contentHeight += m_dataSource.GetHeightForRowInTableView(this, row);
                TableViewCell cell = m_dataSource.GetCellForRowInTableView(this, row);
                if (cell != null)
                {
                    cell.transform.SetParent(transform, false);
                    cell.gameObject.SetActive(true);
                }
                m_cells.Add(cell);
            }
            scrollY = m_scrollY;
        }

        void StoreReusable(TableViewCell cell)
        {
            List<TableViewCell> pool;
            if (!m_reusable.TryGetValue(cell.reuseIdentifier, out pool)) m_reusable[cell.reuseIdentifier] = pool = new List<TableViewCell>();
            if (!pool.Contains(cell)) pool.Add(cell);
            cell.gameObject.SetActive(false);
        }

        /// <summary>A pooled cell with this identifier, or null when the pool has none.</summary>
        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            List<TableViewCell> pool;
            if (!m_reusable.TryGetValue(reuseIdentifier, out pool)) return null;
            pool.RemoveAll(c => c == null);
            if (pool.Count == 0) return null;
            TableViewCell cell = pool[0];
            pool.RemoveAt(0);
            return cell;
        }

        public TableViewCell GetCellAtRow(int row) { return row >= 0 && row < m_cells.Count ? m_cells[row] : null; }

        public List<TableViewCell> GetAllCell() { return m_cells.FindAll(c => c != null); }

        /// <summary>Height of all rows less the table's own height, never below 0.</summary>
        public float scrollableHeight
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                return Mathf.Max(0, m_contentHeight - (rt != null ? rt.rect.height : 0));
            }
        }

        public float scrollY
        {
            get { return m_scrollY; }
            set { m_scrollY = Mathf.Clamp(value, 0, scrollableHeight); }
        }

        void Update() { if (m_requiresReload) ReloadData(); }
    }
}
