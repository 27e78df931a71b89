/*
 * Builds a setup page whose numbered buttons forward to the main form's menu handlers, whose check
 * boxes write local ClientConfig entries, and whose delivery box and in-store mode radios change
 * options held on the server. ShowForm must run before any handler, since it creates every
 * control. It creates the controls, lays them out, wires the events, and only then selects a radio
 * button from the stored mode. A server option is sent as a "system"/"set_option" package and
 * copied into ClientCtx.DEFAULT.PropSysInfo only after callTran returns, so a throwing call leaves
 * the local copy unchanged.
 */
using System;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.Device;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// All controls are created in ShowForm rather than in the constructor, so every field below
    /// stays null until ShowForm has run.
    /// </summary>
    public class TrFormInit : TrFormBase
    {
        #region Components
        private System.Windows.Forms.GroupBox _groupInit;
        private System.Windows.Forms.GroupBox _groupIOMode;
        private System.Windows.Forms.PictureBox _picStream;
        private System.Windows.Forms.Button _btnUnit;
        private System.Windows.Forms.Button _btnFoodType;
        private System.Windows.Forms.Button _btnMenu;
        private System.Windows.Forms.Button _btnRemark;
        private System.Windows.Forms.Button _btnCustType;
        private System.Windows.Forms.Button _btnCustRegion;
        private System.Windows.Forms.Button _btnPrtSetup;
        private System.Windows.Forms.Button _btnDeliver;
        private System.Windows.Forms.Button _btnOrderRsc;

        private System.Windows.Forms.RadioButton _radioBillFirst;
        private System.Windows.Forms.RadioButton _radioEatFirst;
        private System.Windows.Forms.CheckBox _chkNoNext;
        private System.Windows.Forms.CheckBox _chkDeliver;
        private System.Windows.Forms.CheckBox _chkGridOut;
        #endregion

        public TrFormInit()
            : base()
        {
            this.TranName = "初始化";
        }
        public override void CloseForm()
        {

        }


        public override void ShowForm()
        {
            /* 创建界面 */
            CustControls.TextLayout tl = new CustControls.TextLayout(14, 24, 2);
            {
                _groupInit = new GroupBox();
                _groupInit.Text = "初始化设置";

                _picStream = new PictureBox();
                _picStream.Image = Properties.Resources.stream;

                _btnUnit = new Button();
                _btnUnit.Text = "1、计量单位";
                _btnFoodType = new Button();
                _btnFoodType.Text = "2、菜品类型";

                _btnMenu = new Button();
                _btnMenu.Text = "3、菜品信息";
                _btnRemark = new Button();
                _btnRemark.Text = "4、常用备注";

                _btnCustType = new Button();
                _btnCustType.Text = "5、客户类别";
                _btnCustRegion = new Button();
                _btnCustRegion.Text = "6、客户区域";

                _btnOrderRsc = new Button();
                _btnOrderRsc.Text = "7、订单来源";
                _btnPrtSetup = new Button();
                _btnPrtSetup.Text = "8、打印设置";

                _chkGridOut = new CheckBox();
                _chkGridOut.Text = "界面：订单明细表格外置";
                // Only the exact string "true" checks the box. The handler is not yet wired at
                // this point, so setting Checked here writes nothing back to the config.
                _chkGridOut.Checked = ClientConfig.DEFAULT.getConfig("ui.lines_grid_out").Equals("true");


                _chkNoNext = new CheckBox();
                _chkNoNext.Text = "下次不显示本页面";
                // The meaning is inverted: the box is checked when init.show is "false". The
                // handler below writes the inverse back, so checking the box stores "false".
                _chkNoNext.Checked = ClientConfig.DEFAULT.getConfig("init.show").Equals("false");


                _chkDeliver = new CheckBox();
                _chkDeliver.Text = "启用送餐管理";
                // Read once here; both the delivery box and the delivery-staff button start from
                // this value.
                bool opt_deliver = ClientCtx.DEFAULT.PropSysInfo["opt_deliver"].Equals("true");
                _chkDeliver.Checked = opt_deliver;
                _btnDeliver = new Button();
                _btnDeliver.Text = "9、送餐员信息";
                // The staff button is usable only while delivery management is on; both branches
                // of the delivery handler, and its cancel paths, set Enabled to match the box.
                _btnDeliver.Enabled = opt_deliver;

                _groupIOMode = new GroupBox();
                _groupIOMode.Text = "店内单模式";

                _radioBillFirst = new RadioButton();
                _radioBillFirst.Text = "先开单后消费";
                _radioEatFirst = new RadioButton();
                _radioEatFirst.Text = "先消费后开单";
            }

            /* 布局 */
            {
                tl.LayoutCtrl( _chkDeliver, 2,17,10 );
                tl.LayoutCtrl( _btnDeliver, 3,17,10 );

                tl.LayoutCtrl( _chkGridOut, 8,17,12);
                tl.LayoutCtrl( _chkNoNext, 9,17,10);

                tl.LayoutCtrl( _groupInit, 1, 2, 32, 9);

                // Adds ScaleY(11) to the group box's height after LayoutCtrl has placed it, giving
                // extra room below the last button.
                _groupInit.Height += CustControls.HdpiInf.DEFAULT.ScaleY(11);
                tl.LayoutCtrl( _btnUnit, 2, 4, 10);
                tl.LayoutCtrl( _btnFoodType, 3, 4, 10);
                tl.LayoutCtrl( _btnMenu, 4, 4, 10);
                tl.LayoutCtrl( _btnRemark, 5, 4, 10);
                tl.LayoutCtrl( _btnCustType, 6, 4, 10);
                tl.LayoutCtrl( _btnCustRegion, 7, 4, 10);
                tl.LayoutCtrl( _btnOrderRsc, 8, 4, 10);
                tl.LayoutCtrl( _btnPrtSetup, 9, 4, 10);

                tl.LayoutCtrl( _picStream, 11, 2, 35, 15);
                tl.LayoutCtrl( _groupIOMode, 4, 17 , 10 , 3,0,10);
                // These radio buttons are added to _groupIOMode, not to the form, so their
                // positions are measured inside that group box.
                tl.LayoutCtrl( _radioBillFirst, 1, 1, 8 , 0,-10);
                tl.LayoutCtrl( _radioEatFirst, 2, 1, 8, 0,-10);

                // Lets the page scroll when the window is smaller than the laid-out controls.
                this.AutoScroll = true;
                this.Controls.Add(_chkDeliver);
                this.Controls.Add(_btnDeliver);

                this.Controls.Add(_chkGridOut);
                this.Controls.Add(_chkNoNext);

                // The buttons are added to the form before _groupInit, not into it. In WinForms
                // the control added first sits in front, so the buttons draw over the group box;
                // adding the group box earlier would hide them behind it.
                this.Controls.Add(_btnUnit);
                this.Controls.Add(_btnFoodType);
                this.Controls.Add(_btnMenu);
                this.Controls.Add(_btnRemark);
                this.Controls.Add(_btnCustType);
                this.Controls.Add(_btnCustRegion);
                this.Controls.Add(_btnOrderRsc);
                this.Controls.Add(_btnPrtSetup);

                this.Controls.Add(_groupIOMode);
                this.Controls.Add(_groupInit);
                this.Controls.Add(_picStream);
                _groupIOMode.Controls.Add(_radioBillFirst);
                _groupIOMode.Controls.Add(_radioEatFirst);
            }

            /* 事件定义 */
            {
                // Events are wired after the check boxes got their starting values, so those
                // values raised no handler. The radio buttons are set after this point on purpose.
                _btnUnit.Click += new EventHandler(_btnUnit_Click);
                _btnFoodType.Click += new EventHandler(_btnFoodType_Click);
                _btnMenu.Click += new EventHandler(_btnMenu_Click);
                _btnRemark.Click += new EventHandler(_btnRemark_Click);
                _btnCustType.Click += new EventHandler(_btnCustType_Click);
                _btnCustRegion.Click += new EventHandler(_btnCustRegion_Click);
                _btnOrderRsc.Click += new EventHandler(_btnOrderRsc_Click);

                _btnPrtSetup.Click += new EventHandler(_btnPrtSetup_Click);

                _btnDeliver.Click += new EventHandler(_btnDeliver_Click);

                _chkNoNext.CheckedChanged += new EventHandler(_chkNoNext_CheckedChanged);
                _chkDeliver.CheckedChanged += new EventHandler(_chkDeliver_CheckedChanged);
                _chkGridOut.CheckedChanged += new EventHandler(_chkGridOut_CheckedChanged);
                _radioBillFirst.CheckedChanged += new EventHandler(_radioBillFirst_CheckedChanged);
                _radioEatFirst.CheckedChanged += new EventHandler(_radioEatFirst_CheckedChanged);
            }

            /* 业务数据初始化 */
            {
                // Only "2" selects eat-first; any other value checks bill-first. That check runs
                // the bill-first handler. If the stored value is "1", nothing is sent. If it is
                // something else, for example "0", opening the page sends set_option with "1".
                bool isEatFirst = ClientCtx.DEFAULT.PropSysInfo["opt_iomode"].Equals("2");
                if (isEatFirst)
                {
                    _radioEatFirst.Checked = true;
                }
                else
                {
                    _radioBillFirst.Checked = true;
                }

                // Only the exact string "true" counts as admin. Disabling _groupIOMode also
                // disables the two radio buttons inside it.
                bool isAdmin = ClientCtx.DEFAULT.PropSysInfo["is_admin"].Equals("true");
                if (!isAdmin)
                {
                    _chkDeliver.Enabled = false;
                    _groupIOMode.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Keeps the static TrForm3.bDefChildOut in step with the ui.lines_grid_out value just
        /// stored. Only TR_BOOL_TRUE and TR_BOOL_FALSE are assigned here.
        /// </summary>
        void _chkGridOut_CheckedChanged(object sender, EventArgs e)
        {
            ClientConfig.DEFAULT.setConfig("ui.lines_grid_out", this._chkGridOut.Checked ? "true" : "false");
            if (this._chkGridOut.Checked)
            {
                TrForm3.bDefChildOut = Taldaria.Client.TripleBool.TR_BOOL_TRUE;
            }
            else
            {
                TrForm3.bDefChildOut = Taldaria.Client.TripleBool.TR_BOOL_FALSE;
            }
        }

        /// <summary>
        /// This and the other button handlers cast MainForm to FormMain and call its menu handler,
        /// passing on the same sender and event args. If MainForm is not a FormMain, the cast
        /// throws.
        /// </summary>
        private void _btnOrderRsc_Click(object sender, EventArgs e)
        {
            ((FormMain)this.MainForm).menu_order_rsc_Click(sender, e);
        }


        private void _btnCustRegion_Click(object sender, EventArgs e)
        {
            ((FormMain)this.MainForm).menu_cust_region_Click(sender, e);
        }


        /// <summary>
        /// When the selection switches, both radios raise CheckedChanged. The one being unchecked
        /// fails the Checked test and does nothing, so only the newly checked mode is sent.
        /// Comparing with PropSysInfo first avoids a server call when the mode is already stored,
        /// as happens on page load.
        /// </summary>
        private void _radioBillFirst_CheckedChanged(object sender, EventArgs e)
        {

            try
            {
                if (_radioBillFirst.Checked)
                {
                    string new_mode = "1";
                    bool same = ClientCtx.DEFAULT.PropSysInfo["opt_iomode"].Equals(new_mode);
                    if (!same)
                    {
                        TrPackage pk = new TrPackage("system", "set_option");
                        pk.addObject("opt_code", "opt_iomode");
                        pk.addObject("opt_value", new_mode);
                        ClientCtx.DEFAULT.CliComm.callTran(pk);
                        // Runs only when callTran returns without throwing; on an exception,
                        // PropSysInfo keeps the old mode and the catch shows the message.
                        ClientCtx.DEFAULT.PropSysInfo["opt_iomode"] = new_mode;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Same steps as the bill-first handler, with mode "2".
        /// </summary>
        private void _radioEatFirst_CheckedChanged(object sender, EventArgs e)
        {

            try
            {
                if (_radioEatFirst.Checked)
                {
                    string new_mode = "2";
                    bool same = ClientCtx.DEFAULT.PropSysInfo["opt_iomode"].Equals(new_mode);
                    if (!same)
                    {
                        TrPackage pk = new TrPackage("system", "set_option");
                        pk.addObject("opt_code", "opt_iomode");
                        pk.addObject("opt_value", new_mode);
                        ClientCtx.DEFAULT.CliComm.callTran(pk);
                        ClientCtx.DEFAULT.PropSysInfo["opt_iomode"] = new_mode;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        private void _btnDeliver_Click(object sender, EventArgs e)
        {
            ((FormMain)this.MainForm).menu_employee_Click(sender, e);
        }


        /// <summary>
        /// Each change asks for confirmation first. OK sends the option, updates PropSysInfo,
        /// refreshes the main form and sets the staff button. Cancel puts the box back. An
        /// exception resets the box from PropSysInfo.
        /// </summary>
        private void _chkDeliver_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (_chkDeliver.Checked)
                {
                    DialogResult r = MessageBox.Show("确定启用送餐管理吗？",
                                "确认", MessageBoxButtons.OKCancel);
                    if (r == DialogResult.OK)
                    {
                        TrPackage pk = new TrPackage("system", "set_option");
                        pk.addObject("opt_code", "opt_deliver");
                        pk.addObject("opt_value", "true");
                        ClientCtx.DEFAULT.CliComm.callTran(pk);
                        ClientCtx.DEFAULT.PropSysInfo["opt_deliver"] = "true";
                        ((FormMain)this.MainForm).RefreshDeliver();
                        this._btnDeliver.Enabled = true;
                    }
                    else
                    {
                        // The handler is detached while Checked is reset; otherwise the reset
                        // would raise CheckedChanged again and show the opposite confirmation. It
                        // is reattached right after.
                        this._chkDeliver.CheckedChanged -= _chkDeliver_CheckedChanged;
                        this._chkDeliver.Checked = false;
                        this._btnDeliver.Enabled = false;
                        this._chkDeliver.CheckedChanged += _chkDeliver_CheckedChanged;
                    }

                }
                else
                {
                    // Mirror of the enable branch, storing "false" and disabling the staff button.
                    DialogResult r = MessageBox.Show("确定取消送餐管理吗？",
                                "确认", MessageBoxButtons.OKCancel);
                    if (r == DialogResult.OK)
                    {
                        TrPackage pk = new TrPackage("system", "set_option");
                        pk.addObject("opt_code", "opt_deliver");
                        pk.addObject("opt_value", "false");
                        ClientCtx.DEFAULT.CliComm.callTran(pk);
                        ClientCtx.DEFAULT.PropSysInfo["opt_deliver"] = "false";
                        ((FormMain)this.MainForm).RefreshDeliver();
                        this._btnDeliver.Enabled = false;
                    }
                    else
                    {
                        this._chkDeliver.CheckedChanged -= _chkDeliver_CheckedChanged;
                        this._chkDeliver.Checked = true;
                        this._btnDeliver.Enabled = true;
                        this._chkDeliver.CheckedChanged += _chkDeliver_CheckedChanged;
                    }
                }
            }
            catch (Exception el)
            {
                // On a failed server call the box goes back to the stored option, which the button
                // still shows.
                this._chkDeliver.CheckedChanged -= _chkDeliver_CheckedChanged;
                this._chkDeliver.Checked = ClientCtx.DEFAULT.PropSysInfo["opt_deliver"].Equals("true");
                this._chkDeliver.CheckedChanged += _chkDeliver_CheckedChanged;
                MessageBox.Show(el.Message);
            }
        }


        private void _btnCustType_Click(object sender, EventArgs e)
        {
            ((FormMain)this.MainForm).menu_custtype_click(sender, e);
        }


        private void _chkNoNext_CheckedChanged(object sender, EventArgs e)
        {
            // Inverted mapping: a checked box stores init.show = "false".
            ClientConfig.DEFAULT.setConfig("init.show", this._chkNoNext.Checked ? "false" : "true");
        }

        public override void ProcCommand(TrCommand cmd)
        {
        }

        private void _btnPrtSetup_Click(object sender, EventArgs e)
        {
            ((FormMain)this.MainForm).menu_print_click(sender, e);
        }


        private void _btnRemark_Click(object sender, EventArgs e)
        {
            ((FormMain)this.MainForm).menu_comm_rmk_click(sender, e);
        }


        private void _btnMenu_Click(object sender, EventArgs e)
        {
            ((FormMain)this.MainForm).menu_food_menu_Click(sender, e);
        }


        private void _btnFoodType_Click(object sender, EventArgs e)
        {
            ((FormMain)this.MainForm).menu_food_type_click(sender, e);
        }


        private void _btnUnit_Click(object sender, EventArgs e)
        {
            ((FormMain)this.MainForm).menu_unit_Click(sender, e);
        }
    }
}
