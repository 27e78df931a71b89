using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Taldaria.Client
{
    /// <summary>
    /// 打印格式编辑：左边是格式各行，中间编辑所选行内容，右边双击字段插入 {字段}。
    /// 修改都在副本上，确定后由调用者保存 TbFormat。
    /// </summary>
    public class FormPrtFormat : Form
    {
        private DataTable _tb, _def;
        private DataRow _row;
        private ListBox _lstName = new ListBox();
        private ListBox _lstField = new ListBox();
        private TextBox _txtCont = new TextBox();

        public string ReturnCode { get; private set; } = "cancel";

        public DataTable TbFormat { get { return _tb; } }

        public FormPrtFormat()
        {
            _lstName.Dock = DockStyle.Left;
            _lstField.Dock = DockStyle.Right;
            _txtCont.Dock = DockStyle.Fill;
            _txtCont.Multiline = true;
            _txtCont.ScrollBars = ScrollBars.Both;
            _txtCont.WordWrap = false;
            _txtCont.AcceptsReturn = true;
            _txtCont.Font = new Font(FontFamily.GenericMonospace, 10);

            Button restore = crtButton("恢复默认", 8);
            Button ok = crtButton("确定", 108);
            Button cancel = crtButton("取消", 208);
            ok.DialogResult = DialogResult.OK;
            cancel.DialogResult = DialogResult.Cancel;
            Panel pnl = new Panel();
            pnl.Dock = DockStyle.Bottom;
            pnl.Height = 40;
            pnl.Controls.AddRange(new Control[] { restore, ok, cancel });

            Controls.Add(_txtCont);
            Controls.Add(_lstName);
            Controls.Add(_lstField);
            Controls.Add(pnl);
            CancelButton = cancel;
            Size = new Size(720, 480);

            _lstName.SelectedIndexChanged += new EventHandler(lstName_SelectedIndexChanged);
            _lstField.DoubleClick += new EventHandler(lstField_DoubleClick);
            _txtCont.TextChanged += new EventHandler(txtCont_TextChanged);
            restore.Click += new EventHandler(restore_Click);
            ok.Click += new EventHandler(ok_Click);
        }

        private Button crtButton(string text, int x)
        {
            Button btn = new Button();
            btn.Text = text;
            btn.Location = new Point(x, 8);
            btn.Width = 92;
            return btn;
        }

        public void Init(DataTable fmt, DataTable def, DataTable mainSample, DataTable itemSample)
        {
            _def = def;
            setTable(fmt.Copy());
            foreach (DataTable sample in new DataTable[] { mainSample, itemSample })
            {
                foreach (DataColumn col in sample.Columns)
                {
                    if (!_lstField.Items.Contains(col.ColumnName))
                    {
                        _lstField.Items.Add(col.ColumnName);
                    }
                }
            }
        }

        private void setTable(DataTable tb)
        {
            if (_tb != null)
            {
                tb.TableName = _tb.TableName;
            }
            _tb = tb;
            _lstName.Items.Clear();
            foreach (DataRow row in _tb.Rows)
            {
                _lstName.Items.Add(row["fmt_name"].ToString());
            }
            _row = null;
            _txtCont.Text = "";
            if (_lstName.Items.Count > 0)
            {
                _lstName.SelectedIndex = 0;
            }
        }

        private void lstName_SelectedIndexChanged(object sender, EventArgs e)
        {
            _row = null;
            if (_lstName.SelectedIndex < 0)
            {
                return;
            }
            DataRow row = _tb.Rows[_lstName.SelectedIndex];
            // 文本框换行要 \r\n
            _txtCont.Text = row["fmt_cont"].ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
            _row = row;
        }

        private void txtCont_TextChanged(object sender, EventArgs e)
        {
            if (_row != null)
            {
                _row["fmt_cont"] = _txtCont.Text;
            }
        }

        private void lstField_DoubleClick(object sender, EventArgs e)
        {
            if (_row != null && _lstField.SelectedItem != null)
            {
                _txtCont.SelectedText = "{" + _lstField.SelectedItem + "}";
                _txtCont.Focus();
            }
        }

        private void restore_Click(object sender, EventArgs e)
        {
            setTable(_def.Copy());
        }

        private void ok_Click(object sender, EventArgs e)
        {
            ReturnCode = "ok";
        }
    }
}
