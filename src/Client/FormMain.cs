using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Device;
using Taldaria.HardBridge;
using Taldaria.Misc;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// 主窗口：菜单来自 sys_user_tran，每个交易在一个页签中打开。
    /// </summary>
    public class FormMain : Form
    {
        private MenuStrip _menu;
        private TabControl _tabs;
        private Timer _pingTimer;
        private readonly Dictionary<string, ToolStripMenuItem> _tranMenus = new Dictionary<string, ToolStripMenuItem>();

        /// <summary>
        /// 对话框打开期间为 true，来电只记录不弹窗。
        /// </summary>
        public bool DialogRunning { get; set; }

        public FormMain()
        {
            Text = Program.PROG_NAME + " " + Program.CLI_VERSION;
            Size = Screen.PrimaryScreen.WorkingArea.Size;
            WindowState = FormWindowState.Maximized;
            _tabs = new TabControl();
            _tabs.Dock = DockStyle.Fill;
            _tabs.MouseDoubleClick += new MouseEventHandler(_tabs_MouseDoubleClick);
            _menu = new MenuStrip();
            crtMenus();
            Controls.Add(_tabs);
            Controls.Add(_menu);
            MainMenuStrip = _menu;
            Load += new EventHandler(FormMain_Load);
            ModemMng.DEFAULT.PhoneIn += new EventHandler<PropChangeArgs>(device_PhoneIn);
            FixPhoneMng.DEFAULT.PhoneIn += new EventHandler<PropChangeArgs>(device_PhoneIn);
            CallDevMng.DEFAULT.PhoneIn += new EventHandler<PropChangeArgs>(device_PhoneIn);
            AppServer.DEFAULT.PhoneIn += new EventHandler<PropChangeArgs>(device_PhoneIn);
            FormClosed += new FormClosedEventHandler(FormMain_FormClosed);
        }

        private void crtMenus()
        {
            ToolStripMenuItem menuSys = new ToolStripMenuItem("系统");
            menuSys.DropDownItems.Add("初始化", null, new EventHandler(menu_init_Click));
            menuSys.DropDownItems.Add("打印设置", null, new EventHandler(menu_print_click));
            menuSys.DropDownItems.Add("来电设置", null, new EventHandler(menu_callset_Click));
            menuSys.DropDownItems.Add("LOGO设置", null, new EventHandler(menu_logo_Click));
            menuSys.DropDownItems.Add("退出", null, new EventHandler(menu_exit_Click));
            _menu.Items.Add(menuSys);

            Dictionary<string, ToolStripMenuItem> tops = new Dictionary<string, ToolStripMenuItem>();
            foreach (DataRow row in ClientCtx.DEFAULT.SysDataSet.Tables["sys_user_tran"].Rows)
            {
                string menu = row["menu"].ToString();
                ToolStripMenuItem top;
                if (!tops.TryGetValue(menu, out top))
                {
                    top = new ToolStripMenuItem(menu);
                    tops[menu] = top;
                    _menu.Items.Add(top);
                }
                ToolStripMenuItem item = new ToolStripMenuItem(row["tran_name"].ToString());
                item.Tag = row["tran_code"];
                item.Click += new EventHandler(menu_tran_Click);
                top.DropDownItems.Add(item);
                _tranMenus[(string)row["tran_code"]] = item;
            }
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            ClientConfig cfg = ClientConfig.DEFAULT;
            TrForm3.bDefChildOut = cfg.getConfig(ClientConfig.CFG_LINES_GRID_OUT).Equals("true")
                ? TripleBool.TR_BOOL_TRUE : TripleBool.TR_BOOL_FALSE;
            RefreshDeliver();
            PrintThread.DEFAULT.Start();
            if (cfg.getConfig(ClientConfig.CFG_KEEP_ALIVE).Equals("true"))
            {
                _pingTimer = new Timer();
                _pingTimer.Interval = ClientConfig.DFT_PING_TIMER;
                _pingTimer.Tick += new EventHandler(_pingTimer_Tick);
                _pingTimer.Start();
            }
            if (!cfg.getConfig(ClientConfig.CFG_SHOW_INIT_FORM).Equals("false"))
            {
                menu_init_Click(this, EventArgs.Empty);
            }
        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            ModemMng.DEFAULT.PhoneIn -= new EventHandler<PropChangeArgs>(device_PhoneIn);
            FixPhoneMng.DEFAULT.PhoneIn -= new EventHandler<PropChangeArgs>(device_PhoneIn);
            CallDevMng.DEFAULT.PhoneIn -= new EventHandler<PropChangeArgs>(device_PhoneIn);
            AppServer.DEFAULT.PhoneIn -= new EventHandler<PropChangeArgs>(device_PhoneIn);
            PrintThread.DEFAULT.Stop();
        }

        /// <summary>
        /// 设备线程上的来电号码，包成 PhoneMsg 交给界面线程。
        /// </summary>
        private void device_PhoneIn(object sender, PropChangeArgs e)
        {
            PhoneMsg msg = new PhoneMsg();
            msg._args = e;
            BeginInvoke(new Action<PhoneMsg>(procPhoneMsg), msg);
        }

        /// <summary>
        /// 记录来电 (called/call_in)；没有对话框打开时弹出来电窗口。
        /// </summary>
        public void procPhoneMsg(PhoneMsg msg)
        {
            try
            {
                TrPackage pk = new TrPackage("called", "call_in");
                pk.addObject("phone", msg._args.Phone);
                pk.addObject("line", msg._args.Line);
                DataRow row = ClientCtx.DEFAULT.CliComm.callTran(pk).TranDataSet.Tables["called"].Rows[0];
                if (!DialogRunning)
                {
                    ShowCallForm(row);
                }
            }
            catch (Exception ex)
            {
                Exp.Log("来电：" + ex.Message);
            }
        }

        private void menu_logo_Click(object sender, EventArgs e)
        {
            FormLogo form = new FormLogo();
            form.ShowDialog(this);
            form.Dispose();
        }

        private void menu_callset_Click(object sender, EventArgs e)
        {
            FormCallSet form = new FormCallSet();
            form.ShowDialog(this);
            form.Dispose();
        }

        private void _pingTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                ClientCtx.DEFAULT.CliComm.callTran(new TrPackage("system", "ping"));
            }
            catch (Exception ex)
            {
                Exp.Log("ping: " + ex.Message);
            }
        }

        /// <summary>
        /// 双击页签关闭该页。
        /// </summary>
        private void _tabs_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            for (int i = 0; i < _tabs.TabPages.Count; i++)
            {
                if (_tabs.GetTabRect(i).Contains(e.Location))
                {
                    TabPage page = _tabs.TabPages[i];
                    ((TrFormBase)page.Controls[0]).CloseForm();
                    _tabs.TabPages.Remove(page);
                    page.Dispose();
                    return;
                }
            }
        }

        private void addPage(string key, TrFormBase form)
        {
            TabPage page = new TabPage(form.TranName);
            page.Name = key;
            form.Dock = DockStyle.Fill;
            page.Controls.Add(form);
            _tabs.TabPages.Add(page);
            _tabs.SelectedTab = page;
        }

        /// <summary>
        /// 打开交易：已打开的页签提到前面，否则调用 init，按 form_class 创建窗体。
        /// </summary>
        public TrFormBase OpenTran(string code)
        {
            if (_tabs.TabPages.ContainsKey(code))
            {
                _tabs.SelectedTab = _tabs.TabPages[code];
                return (TrFormBase)_tabs.SelectedTab.Controls[0];
            }
            DataRow tran = ClientCtx.DEFAULT.SysDataSet.Tables["sys_user_tran"].Rows.Find(code);
            Exp.assertNotNull(tran, string.Format("没有交易[{0}]的权限", code));
            TrPackage r = ClientCtx.DEFAULT.CliComm.callTran(new TrPackage(code, "init"));
            DataSet fmt = (DataSet)r.getObject("fmt");
            string formClass = tran["form_class"].ToString();
            Type type;
            if (formClass.Length > 0)
            {
                type = Type.GetType("Taldaria.Waimai.Client." + formClass);
                Exp.assertNotNull(type, string.Format("找不到窗体类[{0}]", formClass));
            }
            else
            {
                type = fmt.Tables["tbinfo"].Select("tbl_type = 'child'").Length > 0 ? typeof(TrForm3) : typeof(TrForm2);
            }
            TrForm0 form = (TrForm0)Activator.CreateInstance(type);
            form.MainForm = this;
            form.TranCode = code;
            form.TranName = tran["tran_name"].ToString();
            form.Init(r.TranDataSet, fmt);
            form.ShowForm();
            addPage(code, form);
            return form;
        }

        private void openTranMsg(string code)
        {
            try
            {
                OpenTran(code);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误");
            }
        }

        private void menu_tran_Click(object sender, EventArgs e)
        {
            openTranMsg((string)((ToolStripItem)sender).Tag);
        }

        private void menu_init_Click(object sender, EventArgs e)
        {
            if (_tabs.TabPages.ContainsKey("init"))
            {
                _tabs.SelectedTab = _tabs.TabPages["init"];
                return;
            }
            TrFormInit form = new TrFormInit();
            form.MainForm = this;
            form.ShowForm();
            addPage("init", form);
        }

        private void menu_exit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 送餐员菜单随 opt_deliver 启用。
        /// </summary>
        public void RefreshDeliver()
        {
            bool deliver = ClientCtx.DEFAULT.PropSysInfo["opt_deliver"].Equals("true");
            ToolStripMenuItem item;
            if (_tranMenus.TryGetValue("employee", out item))
            {
                item.Enabled = deliver;
            }
            if (_tabs.TabPages.ContainsKey("out_order"))
            {
                ((TrForm2)_tabs.TabPages["out_order"].Controls[0]).ToolFuns.getCommand("deliver").Button.Visible = deliver;
            }
        }

        /// <summary>
        /// 来电窗口，可新建订单或查看该客户当天的订单。
        /// </summary>
        public void ShowCallForm(DataRow called)
        {
            FormCall form = new FormCall(called);
            DialogResult r = form.ShowDialog(this);
            form.Dispose();
            try
            {
                if (r == DialogResult.Yes)
                {
                    ((TrFormOrderOut)OpenTran("out_order")).procCallInsert((string)called["phone"]);
                }
                else if (r == DialogResult.No)
                {
                    ((TrFormOrderOut)OpenTran("out_order")).procOpenByCust((int)called["cust_id"], (DateTime)called["call_time"]);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误");
            }
        }

        public void menu_unit_Click(object sender, EventArgs e)
        {
            openTranMsg("unit");
        }

        public void menu_food_type_click(object sender, EventArgs e)
        {
            openTranMsg("food_type");
        }

        public void menu_food_menu_Click(object sender, EventArgs e)
        {
            openTranMsg("menu_item");
        }

        public void menu_comm_rmk_click(object sender, EventArgs e)
        {
            openTranMsg("remark");
        }

        public void menu_custtype_click(object sender, EventArgs e)
        {
            openTranMsg("cust_type");
        }

        public void menu_cust_region_Click(object sender, EventArgs e)
        {
            openTranMsg("cust_region");
        }

        public void menu_order_rsc_Click(object sender, EventArgs e)
        {
            openTranMsg("order_rsc");
        }

        public void menu_employee_Click(object sender, EventArgs e)
        {
            openTranMsg("employee");
        }

        public void menu_print_click(object sender, EventArgs e)
        {
            FormPrtSetup form = new FormPrtSetup();
            form.ShowDialog(this);
            form.Dispose();
        }
    }
}
