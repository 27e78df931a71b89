/*
 * Edits a code of one table and shows its name beside it, looking both up through the server's
 * system key_lookup transaction. Init must run first, with "table.field" for the code and a name
 * whose part after the first dot is the name column. Leaving the code box looks up the typed code;
 * on exactly one match it may fill the name and raises MyLeave. The button sends an empty value,
 * lets the user pick a returned row in a TrDialog, fills both boxes and raises MyRefresh.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Taldaria.Comm;

namespace Taldaria.Client
{
    /// <summary>
    /// 代码输入框：输入代码离开时查找该行，按钮列出全部行供选择。
    /// </summary>
    public class TrKeyCombo : Control
    {
        private TextBox _txtKey = new TextBox();
        private TextBox _txtName = new TextBox();
        private Button _btn = new Button();
        private string _table, _key, _name;
        /// <summary>
        /// This holds the code last set or looked up, so leaving the box again with the same code
        /// makes no server call.
        /// </summary>
        private string _lastKey = "";

        public event EventHandler MyRefresh;
        public event EventHandler MyLeave;

        public bool ShowNameLeave { get; set; }

        public TrKeyCombo()
        {
            // The control itself takes no focus, so focus goes to the inner code box.
            SetStyle(ControlStyles.Selectable, false);
            _txtKey.Dock = DockStyle.Fill;
            _txtName.Dock = DockStyle.Right;
            _txtName.ReadOnly = true;
            _txtName.TabStop = false;
            _btn.Dock = DockStyle.Right;
            _btn.Width = 24;
            _btn.Text = "...";
            _btn.TabStop = false;
            // In this order, the name box docks at the far right, the button docks to its left,
            // and the code box fills the rest.
            Controls.Add(_txtKey);
            Controls.Add(_btn);
            Controls.Add(_txtName);
            Size = new Size(160, _txtKey.Height);
            _txtKey.Leave += new EventHandler(txtKey_Leave);
            _btn.Click += new EventHandler(btn_Click);
        }

        /// <summary>
        /// key 和 name 形如 "table.field"。
        /// </summary>
        public void Init(string key, string name)
        {
            // "item.code" gives table "item" and key "code"; a key with no dot makes k[1] throw. A
            // name of "item.a.b" gives column "a.b", and a name with no dot is kept whole, since
            // IndexOf returns -1.
            string[] k = key.Split('.');
            _table = k[0];
            _key = k[1];
            _name = name.Substring(name.IndexOf('.') + 1);
        }

        public string KeyValue
        {
            get { return _txtKey.Text; }
            // Setting the code also resets _lastKey, so a code put in from outside is not looked
            // up on leave unless it is changed.
            set { _txtKey.Text = value; _lastKey = value; }
        }

        public bool ShowName
        {
            get { return _txtName.Visible; }
            set { _txtName.Visible = value; }
        }

        public bool ReadOnly
        {
            get { return _txtKey.ReadOnly; }
            set { _txtKey.ReadOnly = value; _btn.Enabled = !value; }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            _txtName.Width = Width / 2;
        }

        private DataTable lookup(string value)
        {
            // The lookup always goes under the fixed "system" code rather than the screen's, and
            // the rows are read back from the reply table named like _table.
            TrPackage pk = new TrPackage("system", "key_lookup");
            pk.addObject("table", _table);
            pk.addObject("key", _key);
            pk.addObject("value", value);
            return ClientCtx.DEFAULT.CliComm.callTran(pk).TranDataSet.Tables[_table];
        }

        private void setRow(DataRow row)
        {
            // Going through KeyValue makes the shown code _lastKey too.
            KeyValue = row[_key].ToString();
            _txtName.Text = row[_name].ToString();
        }

        private void txtKey_Leave(object sender, EventArgs e)
        {
            string value = _txtKey.Text.Trim();
            // An empty, read-only or unchanged code makes no call.
            if (_txtKey.ReadOnly || value.Length == 0 || value == _lastKey)
            {
                return;
            }
            // _lastKey is set before the lookup, so a code that matched nothing is not asked for
            // again until it changes.
            _lastKey = value;
            DataTable tb = lookup(value);
            // No match or several matches leave the boxes as typed and raise no event.
            if (tb == null || tb.Rows.Count != 1)
            {
                return;
            }
            if (ShowNameLeave)
            {
                setRow(tb.Rows[0]);
            }
            if (MyLeave != null)
            {
                MyLeave(this, new RefreshEventArg(tb.Rows[0]));
            }
        }

        private void btn_Click(object sender, EventArgs e)
        {
            // The empty value is sent as the lookup, and whatever rows come back are offered in
            // the dialog.
            DataTable tb = lookup("");
            if (tb == null)
            {
                return;
            }
            DataRow row = pick(tb);
            if (row == null)
            {
                return;
            }
            setRow(row);
            if (MyRefresh != null)
            {
                MyRefresh(this, new RefreshEventArg(row));
            }
        }

        // 选择对话框：双击或确定选中一行
        private DataRow pick(DataTable tb)
        {
            // The chosen DataRow belongs to tb, not to the dialog, so it stays usable after using
            // disposes the dialog.
            using (TrDialog dlg = new TrDialog())
            {
                // With no format, the dialog's grid shows every column of tb whose name does not
                // end in ".text", with the column names as captions.
                dlg.Init(tb, null);
                dlg.StartPosition = FormStartPosition.CenterParent;
                // Cancel, or OK with no current row as on an empty table, gives null.
                if (dlg.ShowDialog() != DialogResult.OK || dlg.TrBindSource.Current == null)
                {
                    return null;
                }
                return ((DataRowView)dlg.TrBindSource.Current).Row;
            }
        }
    }
}
