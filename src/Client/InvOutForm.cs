/*
 * A modal dialog for building an outbound inventory bill (an order row plus detail lines), and the
 * form that opens it. When the dialog is set up, it loads food categories and menu items from the
 * server. The user filters items by category and adds them as detail lines, and a running quantity
 * total is kept. On save, the order row and a copy of the detail table go to the server in one
 * package. The dialog edits the order and detail binding sources that TrFormInvOut passes to Init.
 * After ShowDialog, TrFormInvOut reads ReturnCode and reverts the order row or reloads the lines
 * when the result is "cancel".
 */
using System;
using Taldaria.Comm;
using Taldaria.Client;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using Taldaria.Misc;
using Taldaria.Waimai.Model;
namespace Taldaria.Waimai.Client
{
	/// <summary>
	/// Init must be called before the form is shown, because the Load and FormClosed handlers
	/// dereference _parent.
	/// </summary>
	class InvOutForm:Form{
		/// <summary>
		/// The order and detail sources belong to the parent form, so rows added or removed here
		/// change the parent's data directly.
		/// </summary>
		TrBindingSrc _srcOrder;
		TrBindingSrc _srcDetail;
		TrBindingSrc _srcMenu;
		/// <summary>
		/// This is the parent's own menu_item table, which Init clears and refills each time the
		/// dialog opens.
		/// </summary>
		DataTable _tbMenu;
		/// <summary>
		/// Category filtering sets RowFilter on this view, so the underlying table keeps every
		/// item.
		/// </summary>
		DataView _menuView;
		TrGrid _gridMenu;
		TrGrid _gridDetail;
		ListView _lvFoodType;
		
		/// <summary>
		/// Stays null until a button handler sets it; OnClosed turns a remaining null into
		/// "cancel", so callers can compare it without a null check.
		/// </summary>
		string _rtnCode;
		public string ReturnCode{get{return _rtnCode;}}
		TrFormInvOut _parent;
		
		/// <summary>
		/// Public so the caller can set SplitterDistance, which only works after Init has created
		/// it.
		/// </summary>
		public SplitContainer _spCnt;
		Panel _pnlType;
		Panel _pnlMenu;
		Panel _pnlDetail;
		Panel _pnlSum1;
		TableLayoutPanel _pnlCtl;
		TableLayoutPanel _pnlSum;
		
		TextBox _edtRemark;
		TextBox _edtSum;
		
		/// <summary>
		/// Init fills this from the order row's remark, and procOk writes it back to that row
		/// before submitting.
		/// </summary>
		public string StrRemark{
			get{ return _edtRemark.Text;}
			set{ _edtRemark.Text = value;}
		}
		
		Label _lblType;
		Label _lblMenu;
		Label _lblDetail;
		
		public InvOutForm (){
			this.Load += new EventHandler(InvOutForm_Load);
			this.FormClosed += new FormClosedEventHandler(InvOutForm_FormClosed);
		}
		/// <summary>
		/// Clears the main form's DialogRunning flag that the Load handler set, so the flag is true
		/// only while this dialog is open.
		/// </summary>
		void InvOutForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			((FormMain)_parent.MainForm).DialogRunning = false;
		}
		void InvOutForm_Load(object sender, EventArgs e)
		{
			((FormMain)_parent.MainForm).DialogRunning = true;
		}
		
		/// <summary>
		/// Each Fill-docked control is added before its Top or Bottom siblings, so WinForms docks
		/// the edge panels first and the fill control takes the remaining space.
		/// </summary>
		public void Init(TrFormInvOut parent,TrBindingSrc order,TrBindingSrc detail){
			_parent = parent;
			_srcDetail = detail;
			_srcOrder = order;
			Text="出库单";
			Font ft = new Font("宋体",12);
			
			this._spCnt = new System.Windows.Forms.SplitContainer();
			this._spCnt.Dock = DockStyle.Fill;
			Controls.Add(this._spCnt);
			
			_pnlCtl = new TableLayoutPanel();
			_pnlCtl.Dock = DockStyle.Bottom;
			Controls.Add(this._pnlCtl);
			
			this._pnlType = new System.Windows.Forms.Panel();
			this._pnlType.Dock = DockStyle.Top;
			this._pnlType.Height = 120;
			
			this._pnlMenu = new System.Windows.Forms.Panel();
			this._pnlMenu.Dock = DockStyle.Fill;
			_spCnt.Panel1.Controls.Add(_pnlMenu);
			_spCnt.Panel1.Controls.Add(_pnlType);
			
				//menu type
				TrPackage pkg = new TrPackage("inv_outbill","get_menu");
				// A synchronous server call with no try block, so a failure here propagates out of
				// Init before the dialog is shown.
				TrPackage rtnPkg = ClientCtx.DEFAULT.CliComm.callTran(pkg);
				
				DataTable tbType = rtnPkg.TranDataSet.Tables["food_type"];
				DataTable tbItem = rtnPkg.TranDataSet.Tables["menu_item"];
				
				this._lvFoodType = new System.Windows.Forms.ListView();
				
				// All category items share this single image at index 0.
				Image ic = (Image)Waimai.Client.Properties.Resources.ResourceManager.GetObject("menu");
				ImageList il = new ImageList();
				il.ImageSize = new Size(32,32);
				il.ColorDepth = ColorDepth.Depth24Bit;
				il.Images.Add(ic);
				_lvFoodType.SmallImageList = il;

				// Sub-item 1 holds type_code, which foodTypeChange reads to build the filter; the
				// display text is type_name.
				foreach (DataRow row2 in tbType.Rows){
					ListViewItem item = new ListViewItem((string)row2["type_name"]);
					item.SubItems.Add((string)row2["type_code"]);
					item.ImageIndex = 0;
					_lvFoodType.Items.Add(item);
				}
				_lvFoodType.MultiSelect = false;
				_lvFoodType.View = View.SmallIcon;
				_lvFoodType.SelectedIndexChanged += foodTypeChange;
				this._lvFoodType.Dock = DockStyle.Fill;
				this._lvFoodType.Alignment = ListViewAlignment.Left;
				
				this._pnlType.Controls.Add(this._lvFoodType);
				
				this._lblType = new Label();
				_lblType.Text = "菜品类别";
				_lblType.Font = ft;
				_lblType.Dock = DockStyle.Top;
				_lblType.TextAlign = ContentAlignment.MiddleLeft;
				_pnlType.Controls.Add(_lblType);
			{
				//菜单
				this._tbMenu = parent.DsCnt.Tables["menu_item"];
				// Loading is suspended while the table is cleared and merged, and AcceptChanges
				// then marks the fetched rows Unchanged so they do not count as user edits.
				this._tbMenu.BeginLoadData();
				this._tbMenu.Clear();
				this._tbMenu.Merge(tbItem);
				this._tbMenu.AcceptChanges();
				this._tbMenu.EndLoadData();
	
				this._menuView = new DataView(_tbMenu);
				this._srcMenu = new TrBindingSrc(_menuView,"");
				_srcMenu._allowEdit = true;
				_srcMenu.ReadOnly = false;
	
				this._gridMenu = new TrGrid();
				_gridMenu.Init(_srcMenu,parent.DsFmt);
				this._gridMenu.InnerGrid.ReadOnly = false; 
				this._gridMenu.InnerGrid.EditMode = DataGridViewEditMode.EditOnEnter;
				
				this._gridMenu.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
				foreach (DataGridViewColumn col in _gridMenu.InnerGrid.Columns) {
					// Only quantity and remark can be edited; item_name gets twice the fill weight
					// of the other columns.
					if (!col.Name.Equals("quantity") && !col.Name.Equals("remark")) {
						col.ReadOnly = true;
					}
					if (col.Name.Equals("item_name")) {
						col.FillWeight = 100;
					} else {
						col.FillWeight = 50;
					}
				}
				{
					DataGridViewButtonColumn c = new DataGridViewButtonColumn();
					c.Text = "添加";					
					c.HeaderText = "操作";					
					c.Name = "btncol";
					c.CellTemplate.Style.BackColor = Color.LightSalmon;
					c.UseColumnTextForButtonValue = true;
					c.FillWeight = 50;
					this._gridMenu.InnerGrid.Columns.Add(c);
					// CellClick fires for every cell, and procCellAdd ignores all columns except
					// btncol.
					this._gridMenu.InnerGrid.CellClick +=
						new DataGridViewCellEventHandler(procCellAdd);
					// A double-click on any non-button cell adds the item in the same way as the
					// button.
					_gridMenu.InnerGrid.CellDoubleClick+=new DataGridViewCellEventHandler(InnerGrid_CellDoubleClick);
					
					this._gridMenu.InnerGrid.Dock = DockStyle.Fill;
					this._gridMenu.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
					
					this._pnlMenu.Controls.Add(_gridMenu.InnerGrid);
					
					_lblMenu = new Label();
					_lblMenu.Font = ft;
					_lblMenu.Dock = DockStyle.Top;
					_lblMenu.Text = "全部";
					_lblMenu.TextAlign = ContentAlignment.MiddleLeft;
					_pnlMenu.Controls.Add(_lblMenu);
				}
			}
			this._pnlDetail = new Panel();
			this._pnlDetail.Dock = DockStyle.Fill;
			_gridDetail = new TrGrid();
			_gridDetail.Init(_srcDetail,parent.DsFmt);
			_gridDetail.InnerGrid.Dock = DockStyle.Fill;
			_gridDetail.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			// food_code gets twice the width weight of the other detail columns.
			foreach (DataGridViewColumn col in _gridDetail.InnerGrid.Columns) {
				if (col.Name.Equals("food_code")) {
					col.FillWeight = 100;
				} else {
					col.FillWeight = 50;
				}
			}
			{
				DataGridViewButtonColumn c = new DataGridViewButtonColumn();
				c.Text = "删除";
				c.HeaderText = "操作";
				c.Name = "btncol";
				c.UseColumnTextForButtonValue = true;
				c.CellTemplate.Style.BackColor = Color.LightSalmon;
				c.FillWeight = 50;
				this._gridDetail.InnerGrid.Columns.Add(c);
				// As in the menu grid, procCellDel acts only on clicks in the btncol column.
				this._gridDetail.InnerGrid.CellClick +=
					new DataGridViewCellEventHandler(procCellDel);
				
				this._gridDetail.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
				
				this._pnlDetail.Controls.Add(this._gridDetail.InnerGrid);
				_lblDetail = new Label();
				_lblDetail.Text = "出库明细";
				_lblDetail.Font = ft;
				_lblDetail.Dock = DockStyle.Top;
				_lblDetail.TextAlign = ContentAlignment.MiddleLeft;
				_pnlDetail.Controls.Add(_lblDetail);
				this._spCnt.Panel2.Controls.Add(this._pnlDetail);
			}
			{
				//出库单合计
				Label lblSum = new Label();
				lblSum.Text = "数量";
				lblSum.TextAlign = ContentAlignment.MiddleCenter;
	
				Label lblRk = new Label();
				lblRk.Text = "备注";
				lblRk.TextAlign = ContentAlignment.MiddleCenter;
	
				_edtSum = new TextBox();
				_edtSum.ReadOnly = true;
				_edtRemark = new TextBox();
				
				// Four columns sized 20/30/20/30 percent hold the quantity label and total, then
				// the remark label and box.
				this._pnlSum = new TableLayoutPanel();
				this._pnlSum.Dock = DockStyle.Fill;
				this._pnlSum.ColumnCount = 4;
				this._pnlSum.RowCount = 1;
				this._pnlSum.Height = 30;
				this._pnlSum.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20));
		        this._pnlSum.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
		        this._pnlSum.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20));
				this._pnlSum.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
				
				this._pnlSum.Controls.Add(lblSum,0,0);
				this._pnlSum.Controls.Add(_edtSum,1,0);
				
				this._pnlSum.Controls.Add(lblRk,2,0);
				this._pnlSum.Controls.Add(_edtRemark,3,0);
				
				this._pnlSum1 = new Panel();
				this._pnlSum1.Dock = DockStyle.Bottom;
				this._pnlSum1.Height = 32;
				
				Panel pnlBase = new Panel();
				pnlBase.BorderStyle = BorderStyle.FixedSingle;
				pnlBase.Dock = DockStyle.Fill;
				pnlBase.Controls.Add(_pnlSum);
				
				// A 2-pixel spacer above the bordered panel separates the totals row from the
				// detail grid.
				Panel pnlTop = new Panel();
				pnlTop.Height = 2;
				pnlTop.Dock = DockStyle.Top;
				
				this._pnlSum1.Controls.Add(pnlBase);
				this._pnlSum1.Controls.Add(pnlTop);
				
				this._spCnt.Panel2.Controls.Add(_pnlSum1);
			}
			Button btnOk = new Button();
			btnOk.Text = "保存[F5]";
			btnOk.Width = 120;
			btnOk.Click += new EventHandler(procOk);
			Button btnCancel = new Button();
			btnCancel.Text = "取消[ESC]";
			btnCancel.Width = 120;
			btnCancel.Click += new EventHandler(procCancel);
			
			this._pnlCtl.RowCount = 1;
			this._pnlCtl.Padding = new  Padding(10);
			
			// Five equal columns, with the buttons in columns 1 and 3, leave gaps at both sides
			// and between the buttons.
			this._pnlCtl.ColumnCount = 5;
			this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20));
	        this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20));
	        this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20));
	        this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20));
	        this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20));
			this._pnlCtl.Height = 60;
			this._pnlCtl.Controls.Add(btnOk,1,0);
			this._pnlCtl.Controls.Add(btnCancel,3,0);
			
			this.KeyDown += new KeyEventHandler(InvOutForm_KeyDown);
			// KeyPreview lets the form see F5 and Esc before the focused grid or text box handles
			// them.
			this.KeyPreview = true;
			// When updating, the detail source may already hold lines, so the total is computed
			// right away.
			refreshSum();
			restoreWinState();
			
			//input remark
			DataRow row1 = ((DataRowView)_srcOrder.Current).Row;
			this.StrRemark = row1["remark"].ToString();
		}
		void InnerGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0){
				return;
			}
			if (e.ColumnIndex < 0){
				return;
			}
			string cn = _gridMenu.InnerGrid.Columns[e.ColumnIndex].Name;
			if (cn.Equals("btncol")) {
				return;
			}
			
			// Uses the menu source's current row, not e.RowIndex, so it relies on the click having
			// already moved the current position. Unlike the button, it does not reset the menu
			// quantity afterwards.
			DataRowView rview = (DataRowView)_srcMenu.Current;
			DataRowView nRow = (DataRowView)_srcDetail.AddNew();

			nRow["food_code"] = rview["item_code"];
			nRow["food_code.text"] = rview["item_name"];
			nRow["qty"] = rview["quantity"];
			// EndEdit commits the new detail row so refreshSum sees it.
			_srcDetail.EndEdit();
			_gridDetail.InnerGrid.ClearSelection();
			refreshSum();
		}
		
		void InvOutForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode ==Keys.F5){
				procOk(this,null);
				return;
			}
			if (e.KeyCode == Keys.Escape){
				procCancel(this,null);
			}
		}
		
		/// <summary>
		/// Example: a selected category whose type_code is A01 yields RowFilter "item_type =
		/// 'A01'". Clearing the selection removes the filter and shows all items.
		/// </summary>
		public void foodTypeChange(object sender,EventArgs arg)
		{
			
			if (this._lvFoodType.SelectedItems.Count == 0) {
				_menuView.RowFilter = null;
				_lblMenu.Text = "全部";
				return;
			}
			_menuView.RowFilter = "item_type = '" + this._lvFoodType.SelectedItems[0].SubItems[1].Text + "'";
			_lblMenu.Text = this._lvFoodType.SelectedItems[0].Text;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Keeps the menu grid at half the form's width on every resize.
			this._gridMenu.InnerGrid.Width = this.Width / 2;
		}
		
		/// <summary>
		/// If the call succeeds, rows are returned in the order table's name and copied back, the
		/// result is "ok" and the dialog closes. If it throws, a message is shown, the dialog stays
		/// open, and the current row keeps the edited remark.
		/// </summary>
		public void procOk(object sender, EventArgs args)
		{
			//主表的过滤行
			DataTable tbOrder = (DataTable)_srcOrder.DataSource;
			// Clone copies only the schema, so the package carries exactly one order row rather
			// than the whole table.
			DataTable tbTemp = tbOrder.Clone();
			DataRow rTemp = tbTemp.NewRow();
			tbTemp.Rows.Add(rTemp);
			
			//主表当前行
			DataRowView rvCur = (DataRowView)_srcOrder.Current;
			DataRow rCur = rvCur.Row;
			rCur["remark"] = this.StrRemark;
				
			//主表的过滤行赋值	
			DataFuns.USDataRowCopy(rCur, rTemp);
			
			//明细表拷贝
			DataTable tbDetail = (DataTable)_srcDetail.DataSource;
			// Copy takes rows and their row states, so the server receives a snapshot that later
			// grid edits cannot change.
			DataTable tbDetailNew = tbDetail.Copy();
			
			//出库单
			TrPackage pkg = new TrPackage(_parent.TranCode,_parent.CurrentFun);
			pkg.TranDataSet.Tables.Add(tbTemp);
			
			//出库明细
			pkg.TranDataSet.Tables.Add(tbDetailNew);
			try{
				TrPackage rtnPkg = ClientCtx.DEFAULT.CliComm.callTran(pkg);
				tbTemp = rtnPkg.TranDataSet.Tables[tbOrder.TableName];
				rTemp = tbTemp.Rows[0];
				// Copies server-set values back into the visible row, and AcceptChanges then marks
				// the whole order table as saved.
				DataFuns.USDataRowCopy(rTemp, rCur);
				tbOrder.AcceptChanges();
				this._rtnCode = "ok";
				this.Close();
			}catch(Exception e){
				MessageBox.Show(e.Message,"提交出错");
			}			
		}
		
		public void procCancel(object sender, EventArgs args)
		{
			_rtnCode = "cancel";
			this.Close();
		}
		
		/// <summary>
		/// Closing through the title bar sets neither button code, so a null result is treated as
		/// "cancel". The maximized state is saved on every close.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			saveWinState();
			if (_rtnCode == null)
				_rtnCode = "cancel";
		}
		
		public void procCellDel(object sender,DataGridViewCellEventArgs arg)
		{
			if (arg.RowIndex < 0){
				return;
			}
			if (arg.ColumnIndex < 0){
				return;
			}
			string cn = _gridDetail.InnerGrid.Columns[arg.ColumnIndex].Name;
			if (cn.Equals("btncol")) {
				// Removes the grid row, which removes the bound detail row; the total is then
				// recomputed.
				this._gridDetail.InnerGrid.Rows.RemoveAt(arg.RowIndex);
			}
			refreshSum();
		}
		
		/// <summary>
		/// Example: a menu row with quantity 3 adds a detail line with qty 3, and its quantity then
		/// resets to 1 for the next add.
		/// </summary>
		public void procCellAdd(object sender, DataGridViewCellEventArgs arg)
		{
			if (arg.RowIndex < 0){
				return;
			}
			if (arg.ColumnIndex < 0){
				return;
			}
			string cn = _gridMenu.InnerGrid.Columns[arg.ColumnIndex].Name;
			
			if (cn.Equals("btncol")) {
				DataRowView rview = (DataRowView)_srcMenu.Current;
				DataRowView nRow = (DataRowView)_srcDetail.AddNew();

				nRow["food_code"] = rview["item_code"];
				nRow["food_code.text"] = rview["item_name"];
				nRow["qty"] = rview["quantity"];
				_srcDetail.EndEdit();
				_gridDetail.InnerGrid.ClearSelection();
				
				rview.BeginEdit();
				rview["quantity"] = 1.0M;
				rview.EndEdit();
			}
			refreshSum();
		}
		
		/// <summary>
		/// Sums qty over the rows the detail source exposes. For example, lines of 2 and 1.5 show
		/// "3.5". The decimal cast requires every qty to be a non-null decimal.
		/// </summary>
		public void refreshSum(){
			decimal sum = 0.0M;
			foreach(DataRowView rv in this._srcDetail){
				sum += (decimal)rv["qty"];
			}
			this._edtSum.Text = sum.ToString();
		}
		
		/// <summary>
		/// Stored under a single key as the string "true" or "false".
		/// </summary>
		protected void saveWinState(){
			if (this.WindowState == FormWindowState.Maximized){
				ClientConfig.DEFAULT.setConfig("winstate/invindlg.maxmize","true");
			}else{
				ClientConfig.DEFAULT.setConfig("winstate/invindlg.maxmize","false");
			}
		}
		
		protected void restoreWinState(){
			// Only the maximized state is restored, and getConfig must return a non-null string
			// for Equals to run.
			if (ClientConfig.DEFAULT.getConfig("winstate/invindlg.maxmize").Equals("true")){
				WindowState = FormWindowState.Maximized;
			}
		}
	}

	
	/// <summary>
	/// Opens InvOutForm for the insert and update commands and, after the dialog closes, handles
	/// cancellation and locks row removal again.
	/// </summary>
	public class TrFormInvOut: TrForm3 {
		override public void Init(DataSet dscnt,DataSet dsfmt){
			base.Init(dscnt,dsfmt);
		}
		
		override public void procInsert(){	
			TrBindingSrc orderSrc = this.BindingSrcs[MainTable];
			orderSrc._allowRemove = true;
			DataRowView rvw = (DataRowView)orderSrc.AddNew();
			// A new bill starts in state INIT, which procUpdate later requires before it allows
			// edits.
			rvw["state"] = (int)SEL_iobill_state.INIT;
			orderSrc.EndEdit();
			
			TrBindingSrc detSrc = BindingSrcs["inv_outline"];
			detSrc._allowRemove = true;
			DataTable tbDetail = (DataTable)detSrc.DataSource;
			// Clearing and then accepting leaves the detail table empty with no pending deletions,
			// so the package holds only lines added in the dialog.
			tbDetail.Clear();
			tbDetail.AcceptChanges();
			
			InvOutForm dlg = new InvOutForm();
			dlg.Init(this,orderSrc,detSrc);
			dlg.MinimumSize = new Size(800,600);
			dlg._spCnt.SplitterDistance = 400;
			
			// Must be set before ShowDialog, because procOk reads it as the function name of the
			// submit package.
			CurrentFun = "insert";
			dlg.StartPosition = FormStartPosition.CenterScreen;
			dlg.ShowDialog();
			string rtn = dlg.ReturnCode;//命令值
			
			dlg.Dispose();
			// A cancelled insert removes the new order row that was added above.
			if (rtn.Equals("cancel")) {
				orderSrc.RemoveCurrent();
			}

			detSrc._allowRemove = false;
			// Row removal is allowed only while the dialog runs; the child grid's delete button is
			// also disabled afterwards.
			orderSrc._allowRemove = false;
			TrGridChild childGrid = this._childGrids["inv_outline"];
			childGrid.InnerNavigator.DeleteItem.Enabled = false;
		}
		
		override public void procUpdate(){
			TrBindingSrc orderSrc = this.BindingSrcs[MainTable];
			TrBindingSrc detSrc = this.BindingSrcs["inv_outline"];
			DataRowView rvCur = (DataRowView)orderSrc.Current;
			// Only bills still in state INIT pass this check.
			Exp.assertTrue((int)rvCur["state"] == (int)SEL_iobill_state.INIT,"单据不在[初始]状态，不能修改");

			detSrc._allowRemove = true;
			TrGridChild childGrid = this._childGrids["inv_outline"];
			
			// Reloads the saved lines into the detail source before the dialog copies and edits
			// them.
			childGrid.refreshData();

			InvOutForm dlg = new InvOutForm();
			dlg.Init(this,orderSrc,detSrc);
			dlg.MinimumSize = new Size(800,600);
			dlg._spCnt.SplitterDistance = 400;
			
			CurrentFun = "update";
			dlg.StartPosition = FormStartPosition.CenterScreen;
			dlg.ShowDialog();
			string rtn = dlg.ReturnCode;//命令值
			dlg.Dispose();
			// A cancelled edit drops the unsaved remark and reloads the saved lines.
			if (rtn.Equals("cancel")) {
				rvCur.Row.RejectChanges();
				childGrid.refreshData();
			}
			
			detSrc._allowRemove = false;
			
			
			childGrid.InnerNavigator.DeleteItem.Enabled = false;
		}
	}
}
