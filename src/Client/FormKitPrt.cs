/*
 * A dialog that shows the caller's order lines in a grid with a tick column in front, so the user
 * can choose which lines to print. Init must run before the form is shown. It stores the inputs,
 * builds the print and cancel buttons, and makes every other writable column read-only. It then
 * adds the prt_flag column if needed and pre-ticks each line whose prt_num is 0. Print, by button
 * or Enter, closes with OK only when at least one line is ticked; otherwise it closes with Cancel.
 * The ticks stay in the caller's table for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using Taldaria.Client;
using Taldaria.Misc;

namespace Taldaria.Waimai.Client
{
    class FormKitPrt:Form
    {
        DataTable _tbLines;
        DataRow _rowOrder;
        TrGrid _grid;
        DataSet _dsf;
        TrBindingSrc _bndSrc;
        Button _btnOk;
        Button _btnCancel;
        List<DataColumn> _lockedCols = new List<DataColumn>();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="row">订单头信息</param>
        /// <param name="tbLines">购物车明细</param>
        /// <param name="dsf">字段信息</param>
        public void Init(DataRow row, DataTable tbLines,DataSet dsf)
        {
            Width = 600;
            Height = 400;

            _rowOrder = row;
            _tbLines = tbLines;
            _dsf = dsf;

            //The built-in OK and Cancel buttons are defined on a panel
            Panel pnl = new Panel();
            pnl.Height = 50;
            pnl.Dock = DockStyle.Bottom;
            _btnOk = new Button();
            _btnOk.Text = "打印";
            _btnOk.Click+=new EventHandler(_btnOk_Click);
            _btnOk.Top = 10;
            _btnOk.Left = 150;
            _btnCancel = new Button();
            _btnCancel.Text = "取消";
            _btnCancel.Click+=new EventHandler(_btnCancel_Click);
            _btnCancel.Top = 10;
            _btnCancel.Left = 300;
            pnl.Controls.Add(_btnOk);
            pnl.Controls.Add(_btnCancel);
            this.AcceptButton = _btnOk;
            this.CancelButton = _btnCancel;

            _bndSrc = new TrBindingSrc(tbLines, "");
            _grid = new TrGrid();
            _grid.Init(_bndSrc, _dsf);

            // Every other writable column on the caller's table becomes read-only while the dialog
            // is open, so the tick column is the only editable one; closing gives them back.
            foreach (DataColumn dc in tbLines.Columns)
            {
                // Matching by name keeps an existing prt_flag column editable when Init runs on a
                // table that already has it.
                if (!dc.ReadOnly && !dc.ColumnName.Equals("prt_flag"))
                {
                    dc.ReadOnly = true;
                    _lockedCols.Add(dc);
                }
            }
            this.FormClosed+=new FormClosedEventHandler(FormKitPrt_FormClosed);

            DataColumn col = new DataColumn();
            col.DataType = typeof(System.Boolean);
            col.ColumnName = "prt_flag";
            // The column is added to the caller's own table, which keeps it and the ticks after
            // the dialog closes, so a second Init finds it there.
            if (!tbLines.Columns.Contains("prt_flag"))
            {
                tbLines.Columns.Add(col);
            }
            foreach (DataRow r in tbLines.Rows)
            {
                // Equals on the boxed value is true only for an Int32 zero, so a null prt_num or a
                // zero of another numeric type leaves the line unticked.
                if (r["prt_num"].Equals(0))
                {
                    r["prt_flag"] = true;
                }
                else
                {
                    r["prt_flag"] = false;
                }
            }
            {
                DataGridViewCheckBoxColumn chkcol = new DataGridViewCheckBoxColumn();
                chkcol.Name = "prt_flag";
                chkcol.HeaderText = "打印标志";
                chkcol.ThreeState = false;
                chkcol.DataPropertyName = "prt_flag";
                // Inserting at index 0 puts the tick column before the columns that TrGrid.Init
                // created.
                _grid.InnerGrid.Columns.Insert(0, chkcol);
            
            }

            //add to form
            _grid.InnerGrid.Dock = DockStyle.Fill;
            this.Controls.Add(_grid.InnerGrid);
            this.Controls.Add(pnl);

            _bndSrc.FreeEdit = true;

            // With KeyPreview the form sees Enter before the grid does; setting Handled stops the
            // grid from also moving to the next row.
            this.KeyPreview = true;
            this.KeyPress+=new KeyPressEventHandler(FormKitPrt_KeyPress);
        }

        void FormKitPrt_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // The handler ignores its event arguments, so passing null is enough.
                this._btnOk_Click(this, null);
                e.Handled = true;

            }
        }

        /// <summary>
        /// Only the columns this dialog locked are unlocked, so columns that were already read-only
        /// before Init stay that way.
        /// </summary>
        void FormKitPrt_FormClosed(object sender, FormClosedEventArgs e)
        {
            foreach (DataColumn dc in _lockedCols)
            {
                dc.ReadOnly = false;
            }
        }

        void _btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();

        }

        void _btnOk_Click(object sender, EventArgs e)
        {
            // AcceptChanges commits the edit in progress, including the latest tick, so the count
            // below reads final values; it also marks every row of the caller's table as
            // unchanged.
            _tbLines.AcceptChanges();

            int num = 0;

            foreach (DataRow r in _tbLines.Rows)
            {
                // A DBNull flag does not equal true, so it counts as unticked. For example, with
                // three lines and one ticked, num is 1 and the dialog returns OK.
                if (r["prt_flag"].Equals(true))
                {
                    num++;
                }
            }

            if (num == 0)
            {
                // With nothing ticked, the dialog reports Cancel, just as if the user had pressed
                // cancel.
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            DialogResult = DialogResult.OK;
            Close();

        }
    }
}
