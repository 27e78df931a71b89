using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// LOGO 预览：显示图片，确定或取消。
    /// </summary>
    public class FormLogoPreview : Form
    {
        private PictureBox _pic;

        public FormLogoPreview()
        {
            Text = "LOGO预览";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 340);
            _pic = new PictureBox();
            _pic.Dock = DockStyle.Fill;
            _pic.SizeMode = PictureBoxSizeMode.Zoom;
            FlowLayoutPanel pnlBtn = new FlowLayoutPanel();
            pnlBtn.Dock = DockStyle.Bottom;
            pnlBtn.Height = 40;
            Button btnOk = new Button();
            btnOk.Text = "确定";
            btnOk.DialogResult = DialogResult.OK;
            Button btnCancel = new Button();
            btnCancel.Text = "取消";
            btnCancel.DialogResult = DialogResult.Cancel;
            pnlBtn.Controls.AddRange(new Control[] { btnOk, btnCancel });
            Controls.Add(_pic);
            Controls.Add(pnlBtn);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// 图片读入内存，文件不被占用。
        /// </summary>
        public void LoadImg(string file)
        {
            _pic.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
        }
    }
}
