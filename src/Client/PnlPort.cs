/*
 * A panel that lists every port held by ModemMng.DEFAULT and lets the user bind or unbind each
 * one. The constructor builds a table with one row per port, binds it to the grid, and fills each
 * row's status and button text from the port's Bound flag. Clicking the operate cell flips Bound
 * on that port, refreshes the table, and records that something changed. Save then rewrites the
 * configured port list from the rows' status text. closeCancel lets the host ask for confirmation
 * before closing when no port is bound.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Taldaria.Misc;
using Taldaria.Device;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// 端口设备列表
    /// 选择端口并绑定，获得切换功能
    /// </summary>
    public partial class PnlPort : UserControl
    {
        /// <summary>
        /// Set by any bind or unbind click; Save does nothing while it is false.
        /// </summary>
        private bool _bChanged;
        private DataTable _tbDev;
        private BindingSource _bindSrc;

        public PnlPort()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// 设备列表显示
        /// </summary>
        private void Init()
        {
            dgvDev.AutoGenerateColumns = false;

            _tbDev = getPortTb();

            _bindSrc = new BindingSource(_tbDev,"");
            dgvDev.DataSource = _bindSrc;

            dgvDev.CellClick+=new DataGridViewCellEventHandler(dgvDev_CellClick);

            refreshDev();
        }

        void dgvDev_CellClick(object sender, DataGridViewCellEventArgs arg)
        {
            try
            {
                if (arg.RowIndex < 0)
                    return;
                if (arg.ColumnIndex < 0)
                    return;

                String sColName = dgvDev.Columns[arg.ColumnIndex].Name;

                if (sColName.Equals("operate"))//操作
                {
                    // The port is found by the name in the binding source's current row.
                    DataRowView rowv = (DataRowView)_bindSrc.Current;
                    ModemPort port = ModemMng.DEFAULT.getPort((string)rowv["name"]);
                    Exp.assertNotNull(port,string.Format("找不到设备：{0}",rowv["name"]));
                    // The button text shows the action, so "绑定" means the port is unbound now and
                    // the click binds it; any other text unbinds it.
                    if (rowv["operate"].Equals("绑定"))
                    {
                        port.Bound = true;
                    }
                    else 
                    {
                        port.Bound = false;
                    }
                    refreshDev();
                    _bChanged = true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "出错");
            }
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        public void refreshDev()
        {
            ModemMng modemMng = ModemMng.DEFAULT;

            foreach (DataRow r in _tbDev.Rows)
            {
                {
                    string sName = (string)r["name"];
                    ModemPort port = modemMng.getPort(sName);
                    Exp.assertNotNull(port,string.Format("找不到端口：{0}",r["name"]));
                    // Save reads this status text, not port.Bound, so it sees binding state only
                    // as of the last refresh.
                    r["status"] = port.Bound ? "已绑定" : "未绑定";
                    r["operate"] = port.Bound ? "取消绑定" : "绑定";
                }
            }

            // The rewritten cells are marked unchanged, so the table does not keep pending edits.
            _tbDev.AcceptChanges();
        }

        /// <summary>
        /// 获取端口数据表
        /// </summary>
        /// <returns></returns>
        public DataTable getPortTb()
        {
            DataTable tbDevice = new DataTable("devices");

            DataColumn col = new DataColumn("name", typeof(string));
            col.Caption = "端口";
            tbDevice.Columns.Add(col);

            col = new DataColumn("status", typeof(string));
            col.Caption = "状态";
            tbDevice.Columns.Add(col);

            col = new DataColumn("operate", typeof(string));
            col.Caption = "操作";
            tbDevice.Columns.Add(col);

            DataRow r;
            // Only the name is filled here; status and operate stay empty until refreshDev runs.
            foreach (ModemPort dev in ModemMng.DEFAULT.Devices)
            {
                r = tbDevice.NewRow();
                r["name"] = dev.Name;
                tbDevice.Rows.Add(r);
            }
            
            return tbDevice;
        }

        /// <summary>
        /// 保存绑定端口到配置文件
        /// </summary>
        public void Save()
        {
            if (this._bChanged)
            {
                XmlConfigs devConfigs = ClientConfig.DEFAULT.getXmlConfigs("callnum/modems","port");
                if(devConfigs==null)
                {
                    devConfigs = ClientConfig.DEFAULT.newConfigs("callnum/modems", "port");
                }
                // The old children are cleared first, so the saved list holds exactly the rows
                // shown as bound; ports that were unbound are dropped.
                devConfigs.RemoveAll();
                XmlConfig devconfig;
                foreach (DataRow r in _tbDev.Rows)
                {
                    if (r["status"].Equals("已绑定"))
                    {
                        devconfig = devConfigs.NewChild();
                        devconfig.setConfig(".name", (string)r["name"]);
                    }
                }
            }
        }

        /// <summary>
        /// 关闭主窗口，是否取消，如果没有绑定端口，提示
        /// </summary>
        public bool closeCancel()
        {
            // Returns true, meaning the close should be cancelled, only when no port is bound and
            // the user picks Cancel.
            if (ModemMng.DEFAULT.BoundDevs.Count == 0)
            {
                DialogResult dr = MessageBox.Show("未绑定端口，确定退出吗，程序将继续。", "", MessageBoxButtons.OKCancel);
                if (dr.Equals(DialogResult.Cancel))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
