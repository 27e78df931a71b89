using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// 外卖订单对话框：左边菜品类型和菜单，右边客户信息、订单明细和合计。
    /// </summary>
    public class OrderOutForm : Form
    {
        private TrFormOrderOut _parent;
        private TrBindingSrc _srcOrder;
        private TrBindingSrc _srcItems;
        private TrBindingSrc _srcMenu;
        private DataView _menuView;
        private TrGrid _gridMenu;
        private TrGrid _gridItems;
        private ListView _lvFoodType;
        private CustPanel _custPanel;
        private TextBox _edtQty;
        private TextBox _edtAmount;
        private string _rtnCode;
        public SplitContainer _spCnt;

        public string ReturnCode
        {
            get { return _rtnCode; }
        }

        public static Label crtLable1(string text)
        {
            Label lbl = new Label();
            lbl.Text = text;
            lbl.Dock = DockStyle.Fill;
            lbl.TextAlign = ContentAlignment.MiddleRight;
            return lbl;
        }

        public OrderOutForm()
        {
            Load += new EventHandler(OrderOutForm_Load);
            FormClosed += new FormClosedEventHandler(OrderOutForm_FormClosed);
        }

        private void OrderOutForm_Load(object sender, EventArgs e)
        {
            ((FormMain)_parent.MainForm).DialogRunning = true;
        }

        private void OrderOutForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            ((FormMain)_parent.MainForm).DialogRunning = false;
        }

        public void Init1(TrFormOrderOut parent, TrBindingSrc order, TrBindingSrc items)
        {
            _parent = parent;
            _srcOrder = order;
            _srcItems = items;
            Text = "外卖订单";
            _spCnt = new SplitContainer();
            _spCnt.Dock = DockStyle.Fill;
            Controls.Add(_spCnt);

            /* 左边：菜品类型和菜单 */
            TrPackage r = ClientCtx.DEFAULT.CliComm.callTran(new TrPackage("out_order", "get_menu"));
            _lvFoodType = new ListView();
            _lvFoodType.View = View.List;
            _lvFoodType.MultiSelect = false;
            _lvFoodType.Dock = DockStyle.Top;
            _lvFoodType.Height = 100;
            foreach (DataRow row in r.TranDataSet.Tables["food_type"].Rows)
            {
                ListViewItem item = new ListViewItem((string)row["type_name"]);
                item.Tag = row["type_code"];
                _lvFoodType.Items.Add(item);
            }
            _lvFoodType.SelectedIndexChanged += new EventHandler(_lvFoodType_SelectedIndexChanged);

            DataTable tbMenu = parent.DsCnt.Tables["menu_item"];
            tbMenu.BeginLoadData();
            tbMenu.Clear();
            tbMenu.Merge(r.TranDataSet.Tables["menu_item"]);
            tbMenu.AcceptChanges();
            tbMenu.EndLoadData();
            _menuView = new DataView(tbMenu);
            _srcMenu = new TrBindingSrc(_menuView, "");
            _gridMenu = new TrGrid();
            _gridMenu.Init(_srcMenu, parent.DsFmt);
            _gridMenu.InnerGrid.Columns.Add(crtButtonColumn("添加"));
            _gridMenu.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _gridMenu.InnerGrid.CellClick += new DataGridViewCellEventHandler(_gridMenu_CellClick);
            _gridMenu.InnerGrid.CellDoubleClick += new DataGridViewCellEventHandler(_gridMenu_CellDoubleClick);
            _spCnt.Panel1.Controls.Add(_gridMenu.InnerGrid);
            _spCnt.Panel1.Controls.Add(_lvFoodType);

            /* 右边：客户、明细、合计 */
            _custPanel = new CustPanel();
            _custPanel.Dock = DockStyle.Top;
            _custPanel.Init1(parent.DsFmt);

            _gridItems = new TrGrid();
            _gridItems.Init(_srcItems, parent.DsFmt);
            _srcItems.FreeEdit = true;
            foreach (DataGridViewColumn col in _gridItems.InnerGrid.Columns)
            {
                col.ReadOnly = !col.Name.Equals("quantity") && !col.Name.Equals("remark");
            }
            DataGridViewButtonColumn btnDel = crtButtonColumn("删除");
            btnDel.CellTemplate = new BtnDelCell();
            _gridItems.InnerGrid.Columns.Add(btnDel);
            _gridItems.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _gridItems.InnerGrid.CellClick += new DataGridViewCellEventHandler(_gridItems_CellClick);
            _gridItems.InnerGrid.CellEndEdit += new DataGridViewCellEventHandler(_gridItems_CellEndEdit);

            TableLayoutPanel pnlSum = new TableLayoutPanel();
            pnlSum.Dock = DockStyle.Bottom;
            pnlSum.Height = 30;
            pnlSum.ColumnCount = 4;
            _edtQty = new TextBox();
            _edtQty.ReadOnly = true;
            _edtAmount = new TextBox();
            _edtAmount.ReadOnly = true;
            pnlSum.Controls.Add(crtLable1("数量"), 0, 0);
            pnlSum.Controls.Add(_edtQty, 1, 0);
            pnlSum.Controls.Add(crtLable1("金额"), 2, 0);
            pnlSum.Controls.Add(_edtAmount, 3, 0);

            _spCnt.Panel2.Controls.Add(_gridItems.InnerGrid);
            _spCnt.Panel2.Controls.Add(pnlSum);
            _spCnt.Panel2.Controls.Add(_custPanel);

            /* 按钮 */
            FlowLayoutPanel pnlCtl = new FlowLayoutPanel();
            pnlCtl.Dock = DockStyle.Bottom;
            pnlCtl.Height = 44;
            pnlCtl.Padding = new Padding(10, 6, 10, 6);
            pnlCtl.Controls.Add(crtButton("保存", "ok"));
            pnlCtl.Controls.Add(crtButton("保存并确认", "okprov"));
            pnlCtl.Controls.Add(crtButton("保存并打印", "okprint"));
            Button btnCancel = new Button();
            btnCancel.Text = "取消";
            btnCancel.Width = 120;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            pnlCtl.Controls.Add(btnCancel);
            Controls.Add(pnlCtl);

            refreshSum();
            if (ClientConfig.DEFAULT.getConfig(ClientConfig.CFG_OODLG_MAX).Equals("true"))
            {
                WindowState = FormWindowState.Maximized;
            }
        }

        public void Init2(string phone)
        {
            _custPanel.Init2(phone);
        }

        public void Init3(DataRow order)
        {
            _custPanel.Init3(order);
        }

        private static DataGridViewButtonColumn crtButtonColumn(string text)
        {
            DataGridViewButtonColumn col = new DataGridViewButtonColumn();
            col.Name = "btncol";
            col.HeaderText = "操作";
            col.Text = text;
            col.UseColumnTextForButtonValue = true;
            return col;
        }

        private Button crtButton(string text, string code)
        {
            Button btn = new Button();
            btn.Text = text;
            btn.Width = 120;
            btn.Tag = code;
            btn.Click += new EventHandler(btnSave_Click);
            return btn;
        }

        private void _lvFoodType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_lvFoodType.SelectedItems.Count == 0)
            {
                _menuView.RowFilter = null;
                return;
            }
            _menuView.RowFilter = "item_type = '" + _lvFoodType.SelectedItems[0].Tag.ToString().Replace("'", "''") + "'";
        }

        private void _gridMenu_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && _gridMenu.InnerGrid.Columns[e.ColumnIndex].Name.Equals("btncol"))
            {
                addItem();
            }
        }

        private void _gridMenu_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && !_gridMenu.InnerGrid.Columns[e.ColumnIndex].Name.Equals("btncol"))
            {
                addItem();
            }
        }

        /// <summary>
        /// 当前菜品加一行明细，数量取菜单上的数量（默认 1）。
        /// </summary>
        private void addItem()
        {
            DataRowView menu = (DataRowView)_srcMenu.Current;
            if (menu == null)
            {
                return;
            }
            decimal qty = menu.Row.Table.Columns.Contains("quantity") ? (decimal)menu["quantity"] : 1;
            DataRowView item = (DataRowView)_srcItems.AddNew();
            item["food_code"] = menu["item_code"];
            item["food_code.text"] = menu["item_name"];
            item["quantity"] = qty;
            item["price"] = menu["price"];
            item["amount"] = qty * (decimal)menu["price"];
            _srcItems.EndEdit();
            refreshSum();
        }

        private void _gridItems_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && _gridItems.InnerGrid.Columns[e.ColumnIndex].Name.Equals("btncol"))
            {
                _srcItems.RemoveAt(e.RowIndex);
                refreshSum();
            }
        }

        private void _gridItems_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataRowView item = (DataRowView)_srcItems[e.RowIndex];
            item["amount"] = (decimal)item["quantity"] * (decimal)item["price"];
            refreshSum();
        }

        private void refreshSum()
        {
            decimal qty = 0, amount = 0;
            foreach (DataRowView item in _srcItems)
            {
                qty += (decimal)item["quantity"];
                amount += (decimal)item["amount"];
            }
            _edtQty.Text = qty.ToString();
            _edtAmount.Text = amount.ToString();
        }

        /// <summary>
        /// 订单行、明细行和客户行一起提交 (TranCode, CurrentFun)；服务端返回的订单和明细写回。
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                _gridItems.InnerGrid.EndEdit();
                _custPanel.saveToTb();
                DataRow dr = ((DataRowView)_srcOrder.Current).Row;
                DataTable tbOrder = dr.Table.Clone();
                DataRow order = tbOrder.Rows.Add(dr.ItemArray);
                order["remark"] = _custPanel.Remark;
                order["reserv_time"] = _custPanel.ReservTime;
                order["resource"] = _custPanel.OrderRsc ?? "";
                order["address.text"] = _custPanel.Address;
                DataTable tbItems = (DataTable)_srcItems.DataSource;
                DataTable tbSend = tbItems.Clone();
                foreach (DataRow item in tbItems.Rows)
                {
                    if (item.RowState != DataRowState.Deleted)
                    {
                        tbSend.Rows.Add(item.ItemArray);
                    }
                }
                TrPackage pk = new TrPackage(_parent.TranCode, _parent.CurrentFun);
                pk.TranDataSet.Tables.Add(tbOrder);
                pk.TranDataSet.Tables.Add(tbSend);
                pk.TranDataSet.Tables.Add(_custPanel.TbCust.Copy());
                TrPackage r = ClientCtx.DEFAULT.CliComm.callTran(pk);

                DataFuns.USDataRowCopy(r.TranDataSet.Tables[dr.Table.TableName].Rows[0], dr);
                dr.AcceptChanges();
                tbItems.BeginLoadData();
                tbItems.Clear();
                tbItems.Merge(r.TranDataSet.Tables[tbItems.TableName]);
                tbItems.AcceptChanges();
                tbItems.EndLoadData();
                _rtnCode = (string)((Button)sender).Tag;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "提交出错");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 关窗口等于取消：明细的改动撤回，并记下窗口是否最大化。
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (_rtnCode == null)
            {
                _rtnCode = "cancel";
                ((DataTable)_srcItems.DataSource).RejectChanges();
            }
            ClientConfig.DEFAULT.setConfig(ClientConfig.CFG_OODLG_MAX, WindowState == FormWindowState.Maximized ? "true" : "false");
        }
    }
}
