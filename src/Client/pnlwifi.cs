/*
 * Edits the settings of AppServer.DEFAULT and lists the addresses of its current clients. Init
 * loads the enable flag, address and port from the callnum/wifi.* config keys and binds the grid
 * through a BindingSource to a one-column DataTable. Save writes the fields back, then starts,
 * restarts or stops the server to match them.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.Device;
using System.Collections.Generic;

namespace Taldaria.Waimai.Client
{
    /**
     * WIFI服务类，通过访问3G，手机客户端即可连接到本系统，实现远程来电
     * */
    public partial class PnlWifi : System.Windows.Forms.UserControl
    {

        public PnlWifi() {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// A port that converts to 0 is replaced by CFG_DEF_WIFI_PORT_SHORT. An empty address
        /// leaves the text box as InitializeComponent left it.
        /// </summary>
        private void Init() {
            ClientConfig cfg = ClientConfig.DEFAULT;
            string enable = cfg.getConfig("callnum/wifi.enable");
            this.chkEnable.Checked = enable.Equals("true");
            string addr = cfg.getConfig("callnum/wifi.addr");
            string port = cfg.getConfig("callnum/wifi.port");
            if (addr.Length > 0) {
                this.Address = addr;
            }
            
            int numPort = MyConvert.toInt32(port);
            if (numPort == 0) {
                this.Port = ClientConfig.CFG_DEF_WIFI_PORT_SHORT;
            }
            else
            {
                this.Port = numPort;
            }

            //绑定客户端连接列表Binding
            _tbClient = new DataTable(TB_CLIENT);
            DataColumn cAddr = new DataColumn(COL_ADDR, typeof(string));
            cAddr.Caption = "客户端地址";
            _tbClient.Columns.Add(cAddr);
            this._bindSrc = new BindingSource(this._tbClient, "");
            // With AutoGenerateColumns off, the grid shows only its designer column, which is
            // bound to COL_ADDR through DataPropertyName.
            dgvClient.AutoGenerateColumns = false;
            dgvClient.DataSource = _bindSrc;

            this.RefreshList();
        }

        private void RefreshList() {
            // Rows are cleared before the IsRunning check, so a stopped server shows an empty
            // list.
            this._tbClient.Rows.Clear();

            AppServer aps = AppServer.DEFAULT;//应用服务器
            if (!aps.IsRunning) { return; }

            List<string> list = aps.getClientList();
            foreach (string addr in list)
            {
                DataRow row = _tbClient.NewRow();
                row[COL_ADDR] = addr;
                _tbClient.Rows.Add(row);
            }
            this._tbClient.AcceptChanges();
        }

        public void Save() {
            ClientConfig cfg = ClientConfig.DEFAULT;
            cfg.setConfig("callnum/wifi.enable", this.WifiEnable ? "true" : "false");
            cfg.setConfig("callnum/wifi.addr", this.Address);
            // The Port getter returns 0 for text that does not parse as a ushort, such as "70000"
            // or "abc". Save then stores the default port and writes it back into the box.
            if (this.Port == 0) { this.Port = ClientConfig.CFG_DEF_WIFI_PORT_SHORT; }
            cfg.setConfig("callnum/wifi.port", this.Port + "");

            AppServer aps = AppServer.DEFAULT;//应用服务器
            if (this.WifiEnable)
            {
                if (aps.IsRunning)
                {//运行中
                    // The server is restarted only if the address or port changed. The new values
                    // are assigned only after stop() and wait() have both returned.
                    if ((aps.Port != this.Port) || (aps.Address != this.Address))
                    {//修改地址或端口
                        aps.stop();
                        aps.wait();

                        aps.Address = Address;
                        aps.Port = Port;
                        aps.start();
                    }
                }
                else
                {
                    aps.Address = Address;
                    aps.Port = Port;
                    aps.start();
                }
            }
            else
            {
                if (aps.IsRunning) { aps.stop(); }
            }           
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                this.RefreshList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
