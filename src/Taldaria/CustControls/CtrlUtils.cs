/*
 * Static helpers for the user's profile folder, the program's directory without a trailing
 * separator, and the selected rows of a DataGridView.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Taldaria.CustControls
{
    public class CtrlUtils
    {
        public static string getUserPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }

        // 运行程序所在目录，末尾不带分隔符
        public static string getExecPath()
        {
            // TrimEnd strips every trailing slash or backslash, so callers always add their own
            // separator.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        /// <summary>
        /// The selected rows, or else the rows of the selected cells, in index order.
        /// </summary>
        public static DataGridViewRow[] MyGetSelRows(DataGridView grid)
        {
            // Keying by row index merges cells of one row and returns rows in ascending index
            // order, whatever the selection order.
            SortedDictionary<int, DataGridViewRow> rows = new SortedDictionary<int, DataGridViewRow>();
            foreach (DataGridViewRow r in grid.SelectedRows)
            {
                rows[r.Index] = r;
            }
            if (rows.Count == 0)
            {
                foreach (DataGridViewCell c in grid.SelectedCells)
                {
                    rows[c.RowIndex] = c.OwningRow;
                }
            }
            List<DataGridViewRow> l = new List<DataGridViewRow>();
            foreach (DataGridViewRow r in rows.Values)
            {
                // The grid's new-row placeholder is dropped even when selected.
                if (!r.IsNewRow)
                {
                    l.Add(r);
                }
            }
            return l.ToArray();
        }
    }
}
