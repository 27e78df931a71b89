using System;
using System.Drawing;
using System.Windows.Forms;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// 来电设置：串口来电设备 (PnlPort) 和手机APP来电 (PnlWifi)；确定时两者都保存。
    /// </summary>
    public class FormCallSet : Form
    {
        private PnlPort _pnlPort;
        private PnlWifi _pnlWifi;

        public FormCallSet()
        {
            Text = "来电设置";
            StartPosition = FormStartPosition.CenterScreen;
            _pnlPort = new PnlPort();
            _pnlWifi = new PnlWifi();
            ClientSize = new Size(Math.Max(_pnlPort.Width, _pnlWifi.Width), _pnlPort.Height + _pnlWifi.Height + 40);
            _pnlPort.Dock = DockStyle.Top;
            _pnlWifi.Dock = DockStyle.Top;
            FlowLayoutPanel pnlBtn = new FlowLayoutPanel();
            pnlBtn.Dock = DockStyle.Bottom;
            pnlBtn.Height = 40;
            Button btnOk = new Button();
            btnOk.Text = "确定";
            btnOk.Click += new EventHandler(btnOk_Click);
            Button btnCancel = new Button();
            btnCancel.Text = "取消";
            btnCancel.DialogResult = DialogResult.Cancel;
            pnlBtn.Controls.AddRange(new Control[] { btnOk, btnCancel });
            Controls.Add(_pnlWifi);
            Controls.Add(_pnlPort);
            Controls.Add(pnlBtn);
            FormClosing += new FormClosingEventHandler(FormCallSet_FormClosing);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                _pnlPort.Save();
                // 启动时只有设备类型为 port 才绑定保存的端口 (TAPI 的 modem 设置不动)
                if (ClientConfig.DEFAULT.getConfig(ClientConfig.CFG_DEV_TYPE).Length == 0)
                {
                    ClientConfig.DEFAULT.setConfig(ClientConfig.CFG_DEV_TYPE, ClientConfig.TYPE_PORT);
                }
                _pnlWifi.Save();
                ClientConfig.DEFAULT.Save();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误");
            }
        }

        private void FormCallSet_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = _pnlPort.closeCancel();
        }
    }
}
