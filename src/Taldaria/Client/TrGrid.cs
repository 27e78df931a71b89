using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Taldaria.Client
{
    /// <summary>
    /// A DataGridView whose columns come from the format: the shown fields of the table in
    /// order, captions from fldinfo, a list column for a field with a selection, and the
    /// "&lt;field&gt;.text" column in place of a code that travels with its name.
    /// </summary>
    public class TrGrid
    {
        protected TrBindingSrc _src;

        public DataGridView InnerGrid { get; private set; }

        public virtual void Init(TrBindingSrc src, DataSet fmt)
        {
            _src = src;
            InnerGrid = new BoundGrid();
            InnerGrid.AutoGenerateColumns = false;
            InnerGrid.AllowUserToDeleteRows = false;
            InnerGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            InnerGrid.Dock = DockStyle.Fill;

            DataTable tb = getTable(src);
            foreach (string field in getFields(tb, fmt))
            {
                InnerGrid.Columns.Add(crtColumn(tb, fmt, field));
            }
            InnerGrid.DataSource = src;
            InnerGrid.CellFormatting += new DataGridViewCellFormattingEventHandler(InnerGrid_CellFormatting);
            InnerGrid.CellValueChanged += new DataGridViewCellEventHandler(InnerGrid_CellValueChanged);
            src.EditModeChanged += new EventHandler(src_EditModeChanged);
            src_EditModeChanged(src, EventArgs.Empty);
            src.ListChanged += new ListChangedEventHandler(src_ListChanged);
        }

        /// <summary>
        /// Mono's grid leaves a row added to an empty list neither current nor selected, though
        /// it is the source's current row; .NET's grid makes it both.
        /// </summary>
        private void src_ListChanged(object sender, ListChangedEventArgs e)
        {
            int pos = _src.Position;
            if (e.ListChangedType == ListChangedType.ItemAdded && InnerGrid.CurrentRow == null && pos >= 0 && pos < InnerGrid.Rows.Count)
            {
                InnerGrid.CurrentCell = InnerGrid.Rows[pos].Cells[0];
            }
        }

        private void src_EditModeChanged(object sender, EventArgs e)
        {
            InnerGrid.ReadOnly = !_src.Editable;
            // Mono turns the new-row line back on with editing; rows are added by 新增 only.
            InnerGrid.AllowUserToAddRows = false;
        }

        /// <summary>
        /// Mono's list cell neither shows the name of a code nor stores the code of a chosen
        /// name: both are done here from the selection.
        /// </summary>
        private DataTable selOf(int column)
        {
            DataGridViewComboBoxColumn col = InnerGrid.Columns[column] as DataGridViewComboBoxColumn;
            return col == null ? null : (DataTable)col.DataSource;
        }

        private void InnerGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataTable sel = selOf(e.ColumnIndex);
            if (sel == null)
            {
                return;
            }
            foreach (DataRow row in sel.Rows)
            {
                if (row["item_code"].Equals(e.Value))
                {
                    e.Value = row["item_name"];
                    e.FormattingApplied = true;
                    return;
                }
            }
        }

        private void InnerGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataTable sel = e.RowIndex < 0 ? null : selOf(e.ColumnIndex);
            if (sel == null)
            {
                return;
            }
            DataGridViewCell cell = InnerGrid[e.ColumnIndex, e.RowIndex];
            foreach (DataRow row in sel.Rows)
            {
                if (row["item_name"].Equals(cell.Value) && !row["item_code"].Equals(cell.Value))
                {
                    cell.Value = row["item_code"];
                    return;
                }
            }
        }

        public static DataTable getTable(BindingSource src)
        {
            object ds = src.DataSource;
            if (ds is DataView)
            {
                return ((DataView)ds).Table;
            }
            if (ds is DataSet)
            {
                return ((DataSet)ds).Tables[src.DataMember];
            }
            return (DataTable)ds;
        }

        /// <summary>
        /// The tbinfo visible list of the table, or all its columns when it has none.
        /// </summary>
        public static string[] getFields(DataTable tb, DataSet fmt)
        {
            if (fmt != null && fmt.Tables.Contains("tbinfo"))
            {
                foreach (DataRow row in fmt.Tables["tbinfo"].Rows)
                {
                    if (tb.TableName.Equals(row["table"]) && row["visible"].ToString().Length > 0)
                    {
                        return row["visible"].ToString().Split(',');
                    }
                }
            }
            System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
            foreach (DataColumn col in tb.Columns)
            {
                if (!col.ColumnName.EndsWith(".text"))
                {
                    fields.Add(col.ColumnName);
                }
            }
            return fields.ToArray();
        }

        public static DataRow getFldInfo(DataSet fmt, string table, string field)
        {
            if (fmt == null || !fmt.Tables.Contains("fldinfo"))
            {
                return null;
            }
            foreach (DataRow row in fmt.Tables["fldinfo"].Rows)
            {
                if (table.Equals(row["table"]) && field.Equals(row["field"]))
                {
                    return row;
                }
            }
            return null;
        }

        private static DataGridViewColumn crtColumn(DataTable tb, DataSet fmt, string field)
        {
            DataRow info = getFldInfo(fmt, tb.TableName, field);
            string sel = info == null ? "" : info["sel"].ToString();
            DataColumn dc = tb.Columns[field];
            DataGridViewColumn col;
            if (sel.Length > 0 && fmt.Tables.Contains(sel) && dc != null)
            {
                DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn();
                combo.DataSource = crtSelTable(fmt.Tables[sel], dc.DataType);
                combo.ValueMember = "item_code";
                combo.DisplayMember = "item_name";
                combo.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                col = combo;
                col.DataPropertyName = field;
            }
            else if (dc != null && dc.DataType == typeof(bool))
            {
                col = new DataGridViewCheckBoxColumn();
                col.DataPropertyName = field;
            }
            else
            {
                col = new DataGridViewTextBoxColumn();
                if (tb.Columns.Contains(field + ".text"))
                {
                    col.DataPropertyName = field + ".text";
                    col.ReadOnly = true;
                }
                else
                {
                    col.DataPropertyName = field;
                }
            }
            col.Name = field;
            col.HeaderText = info == null ? field : info["caption"].ToString();
            return col;
        }

        /// <summary>
        /// A selection's codes are text; a list column needs them in the type of its field.
        /// </summary>
        private static DataTable crtSelTable(DataTable sel, Type type)
        {
            if (type == typeof(string))
            {
                return sel;
            }
            DataTable tb = new DataTable(sel.TableName);
            tb.Columns.Add("item_code", type);
            tb.Columns.Add("item_name", typeof(string));
            foreach (DataRow row in sel.Rows)
            {
                tb.Rows.Add(Convert.ChangeType(row["item_code"], type), row["item_name"]);
            }
            return tb;
        }

        /// <summary>
        /// Rows.RemoveAt on a bound grid removes the bound item, as on .NET; Mono's grid would
        /// only take the row off the screen and keep its data row.
        /// </summary>
        private class BoundGrid : DataGridView
        {
            protected override DataGridViewRowCollection CreateRowsInstance()
            {
                return new BoundRows(this);
            }
        }

        private class BoundRows : DataGridViewRowCollection
        {
            private readonly DataGridView _grid;

            public BoundRows(DataGridView grid)
                : base(grid)
            {
                _grid = grid;
            }

            public override void RemoveAt(int index)
            {
                BindingSource src = _grid.DataSource as BindingSource;
                if (src == null)
                {
                    base.RemoveAt(index);
                    return;
                }
                src.RemoveAt(index);
            }
        }
    }
}
