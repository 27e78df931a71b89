/*
 * Shows a table in a TrGrid on a modal form, and the caller reads the chosen row from
 * TrBindSource.Current once ShowDialog returns OK. Init must run before the form is shown. 确定 or a
 * double-click on a data row closes it with OK, and 取消 closes it with Cancel.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Taldaria.Client
{
    /// <summary>
    /// 选择对话框：表格列出各行，确定或双击选中当前行。
    /// </summary>
    public class TrDialog : Form
    {
        private TrBindingSrc _src;

        public TrBindingSrc TrBindSource { get { return _src; } }

        public void Init(DataTable tb, DataSet fmt)
        {
            _src = new TrBindingSrc(tb, "");
            TrGrid grid = new TrGrid();
            grid.Init(_src, fmt);
            // With single selection, the source's current row is the only row the caller can take
            // as chosen.
            grid.InnerGrid.MultiSelect = false;
            grid.InnerGrid.CellDoubleClick += new DataGridViewCellEventHandler(grid_CellDoubleClick);

            Button ok = new Button();
            ok.Text = "确定";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(8, 8);
            Button cancel = new Button();
            cancel.Text = "取消";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(96, 8);
            Panel pnl = new Panel();
            pnl.Dock = DockStyle.Bottom;
            pnl.Height = 40;
            pnl.Controls.Add(ok);
            pnl.Controls.Add(cancel);

            // The grid is added before the bottom panel, so the Fill grid takes only the space the
            // panel leaves.
            Controls.Add(grid.InnerGrid);
            Controls.Add(pnl);
            AcceptButton = ok;
            CancelButton = cancel;
            Text = "选择";
            Size = new Size(480, 360);
        }

        private void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the header gives RowIndex -1 and does not close the dialog.
            if (e.RowIndex >= 0)
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
