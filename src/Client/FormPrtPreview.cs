using System;
using System.Drawing;
using System.Windows.Forms;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// 字符打印预览：只读显示打印文本。
    /// </summary>
    public class FormPrtPreview : Form
    {
        private TextBox _txt = new TextBox();

        public FormPrtPreview()
        {
            Text = "打印预览";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(520, 600);
            _txt.Dock = DockStyle.Fill;
            _txt.Multiline = true;
            _txt.ReadOnly = true;
            _txt.WordWrap = false;
            _txt.ScrollBars = ScrollBars.Both;
            _txt.Font = new Font(FontFamily.GenericMonospace, 10);
            Button btnClose = new Button();
            btnClose.Text = "关闭";
            btnClose.SetBounds(10, 8, 85, 28);
            btnClose.DialogResult = DialogResult.Cancel;
            Panel pnl = new Panel();
            pnl.Dock = DockStyle.Bottom;
            pnl.Height = 44;
            pnl.Controls.Add(btnClose);
            Controls.Add(_txt);
            Controls.Add(pnl);
            CancelButton = btnClose;
        }

        public void Init(string text)
        {
            // 换页符显示成分隔线
            _txt.Text = text.Replace("\r\n", "\n").Replace("\f", "\n---------- 换页 ----------\n").Replace("\n", "\r\n");
            _txt.Select(0, 0);
        }
    }
}
