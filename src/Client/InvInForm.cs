/*
 * A modal dialog for building a stock-in bill. The left pane shows food types and menu items
 * loaded from the server, and the right pane holds the bill's detail lines with a quantity total
 * and a remark box. TrFormInvIn creates it in procInsert or procUpdate, passes in its order and
 * detail binding sources, shows it with ShowDialog and then reads ReturnCode. Saving sends a
 * one-row copy of the current order and a copy of the detail table under the parent's TranCode and
 * CurrentFun, then copies the returned order row back into the bound row. Init must run before the
 * dialog is shown, because every control, view and handler is created there.
 */
namespace Taldaria.Waimai.Client{
	using System;
	using System.Windows.Forms;
	using System.Data;
	using System.Drawing;
	using Taldaria.Client;
	using Taldaria.Comm;
	using Taldaria.Misc;
	using Taldaria.Waimai.Model;

	internal class InvInForm : Form{

		private TrBindingSrc _srcOrder;
		private TrBindingSrc _srcDetail;
		private TrBindingSrc _srcMenu;
		/// <summary>
		/// The parent's own "menu_item" table, emptied and refilled from the server on every Init;
		/// _menuView over it is what foodTypeChange filters.
		/// </summary>
		private DataTable  _tbMenu;
		private DataView _menuView;
		private TrGrid _gridMenu;
		private TrGrid _gridDetail;
		private ListView _lvFoodType;
		/// <summary>
		/// Stays null until procOk sets "ok" or procCancel sets "cancel"; OnClosed turns a
		/// remaining null into "cancel".
		/// </summary>
		private string _rtnCode;
		private TrFormInvIn _parent;
		/// <summary>
		/// Public so the caller can set SplitterDistance after Init has created it.
		/// </summary>
		public SplitContainer _spCnt;
		private Panel _pnlType;
		private Panel _pnlMenu;
		private Panel _pnlDetail;
		private Panel _pnlSum1;
		private TableLayoutPanel _pnlCtl;
		private TableLayoutPanel _pnlSum;
		private TextBox _edtRemark;
		private TextBox _edtSum;
		private Label _lblType;
		private Label _lblMenu;
		private Label _lblDetail;


		/// <summary>
		/// Read by the caller after ShowDialog; the null fallback in OnClosed keeps the caller's
		/// Equals check from throwing when the window is closed with its close box.
		/// </summary>
		public string  ReturnCode{
			get{
				return _rtnCode;
			}
		}

		/// <summary>
		/// Backed directly by the remark text box, so it works only after Init has created that
		/// box.
		/// </summary>
		public string  StrRemark{
			get{
				return _edtRemark.Text;
			}
			set{
				_edtRemark.Text = value;
			}
		}

		public InvInForm()
		{
			// The Load and FormClosed handlers toggle DialogRunning on the main form through
			// _parent, so Init must have set _parent before the form is shown.
			this.Load+=new EventHandler(InvInForm_Load);
			this.FormClosed+=new FormClosedEventHandler(InvInForm_FormClosed);
		}

		private void  InvInForm_FormClosed(object sender,FormClosedEventArgs e)
		{
			((FormMain)_parent.MainForm).DialogRunning = false;
		}

		private void  InvInForm_Load(object sender,EventArgs e)
		{
			((FormMain)_parent.MainForm).DialogRunning = true;
		}

		/// <summary>
		/// Builds the whole layout, loads menu data and wires the handlers. The order stays as it
		/// is: the remark is read from _srcOrder.Current at the end, after every control exists.
		/// </summary>
		public void  Init(TrFormInvIn  parent,TrBindingSrc order,TrBindingSrc detail)
		{
			this._parent = parent;
			this._srcDetail = detail;
			this._srcOrder = order;
			this.Text = "入库单";
			Font lf = new Font("宋体",12);
			this._spCnt = new SplitContainer();	
			this._spCnt.Dock = DockStyle.Fill;
			// A Fill control added before a Bottom one lets the bottom button bar dock first, and
			// the split container takes what remains.
			this.Controls.Add(this._spCnt);
			this._pnlCtl = new TableLayoutPanel();
			this._pnlCtl.Dock = DockStyle.Bottom;
			this.Controls.Add(this._pnlCtl);

			this._pnlType = new Panel();
			this._pnlType.Dock = DockStyle.Top;
			this._pnlType.Height = 120;

			this._pnlMenu = new Panel();
			this._pnlMenu.Dock = DockStyle.Fill;
			// The menu panel (Fill) is added before the type panel (Top), so the type list claims
			// the top 120 pixels and the menu grid fills the rest.
			this._spCnt.Panel1.Controls.Add(this._pnlMenu);
			this._spCnt.Panel1.Controls.Add(this._pnlType);
            // One server round trip returns both the "food_type" and "menu_item" tables; it is
            // repeated each time the dialog opens.
            TrPackage reqpkg=new TrPackage("inv_inbill","get_menu");
            TrPackage rtnpkg=ClientCtx.DEFAULT.CliComm.callTran(reqpkg);
            DataTable tbft=rtnpkg.TranDataSet.Tables["food_type"];
            DataTable tbmenu=rtnpkg.TranDataSet.Tables["menu_item"];
			this._lvFoodType = new ListView();
			Image menuimg = (Image)Taldaria.Waimai.Client.Properties.Resources.ResourceManager.GetObject("menu");
			ImageList iglist = new ImageList();
			iglist.ImageSize = new Size(32,32);
			iglist.ColorDepth = ColorDepth.Depth24Bit;
			iglist.Images.Add(menuimg);
			this._lvFoodType.SmallImageList = iglist;

            // Each type shows its name, and its type_code is stored in SubItems[1], which
            // foodTypeChange reads to build the filter. The string casts throw if either column is
            // DBNull.
            foreach(DataRow rowItem in tbft.Rows)
			{
				ListViewItem item=new ListViewItem((string)rowItem["type_name"]);
				item.SubItems.Add((string)rowItem["type_code"]);
				item.ImageIndex = 0;
				this._lvFoodType.Items.Add(item);
			}
            this._lvFoodType.MultiSelect = false;
            this._lvFoodType.View = View.SmallIcon;
			this._lvFoodType.SelectedIndexChanged +=new EventHandler(this.foodTypeChange);
			this._lvFoodType.Dock = DockStyle.Fill;
			this._lvFoodType.Alignment = ListViewAlignment.Left;
			this._pnlType.Controls.Add(this._lvFoodType);
			this._lblType = new Label();
			this._lblType.Text = "菜品类别";
			this._lblType.Font = lf;
			this._lblType.Dock = DockStyle.Top;
			this._lblType.TextAlign = ContentAlignment.MiddleLeft;
			this._pnlType.Controls.Add(this._lblType);
                            

			_tbMenu = parent.DsCnt.Tables["menu_item"];
			// Clear then Merge replaces the old menu rows. AcceptChanges marks the loaded rows
			// Unchanged, and BeginLoadData/EndLoadData suspend notifications and constraints
			// during the load.
			_tbMenu.BeginLoadData();
			_tbMenu.Clear();
			_tbMenu.Merge(tbmenu);
			_tbMenu.AcceptChanges();
			_tbMenu.EndLoadData();
			_menuView = new DataView(_tbMenu);

			// The binding source wraps the view rather than the table, so changing RowFilter
			// immediately changes which rows the grid shows.
			this._srcMenu = new TrBindingSrc(_menuView,"");
			this._srcMenu._allowEdit = true;
			this._srcMenu.ReadOnly = false;
			this._gridMenu = new TrGrid();
			this._gridMenu.Init(_srcMenu,parent.DsFmt);
			this._gridMenu.InnerGrid.ReadOnly = false;
			this._gridMenu.InnerGrid.EditMode = DataGridViewEditMode.EditOnEnter;
			this._gridMenu.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			// Only quantity and remark stay editable, so a user types a quantity before pressing
			// Add. item_name gets twice the fill weight of the other columns.
			foreach(DataGridViewColumn dgvc in _gridMenu.InnerGrid.Columns)
			{
				if(!dgvc.Name.Equals("quantity")&&!dgvc.Name.Equals("remark"))
					dgvc.ReadOnly=true;
				if(dgvc.Name.Equals("item_name"))
					dgvc.FillWeight = 100;
				else
					dgvc.FillWeight = 50;
			}

			#region add Column To DataGridView
			// The column name "btncol" is what procCellAdd and InnerGrid_CellDoubleClick check to
			// tell the Add button from ordinary cells.
			DataGridViewButtonColumn btncol = new DataGridViewButtonColumn();
			btncol.Text = "添加";
			btncol.HeaderText = "操作";
			btncol.Name = "btncol";
			btncol.CellTemplate.Style.BackColor = Color.LightSalmon;
			btncol.UseColumnTextForButtonValue = true;
			btncol.FillWeight = 50;
			_gridMenu.InnerGrid.Columns.Add(btncol);
			this._gridMenu.InnerGrid.CellClick+=new DataGridViewCellEventHandler(procCellAdd);
			this._gridMenu.InnerGrid.CellDoubleClick +=new DataGridViewCellEventHandler(InnerGrid_CellDoubleClick);

			#endregion
			_gridMenu.InnerGrid.Dock = DockStyle.Fill;
			_gridMenu.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			_pnlMenu.Controls.Add(_gridMenu.InnerGrid);
			_lblMenu = new Label();
			_lblMenu.Font = lf;
			_lblMenu.Dock = DockStyle.Top;
			_lblMenu.Text = "全部";
			_lblMenu.TextAlign = ContentAlignment.MiddleLeft;
			_pnlMenu.Controls.Add(_lblMenu);

			_pnlDetail = new Panel();
			_pnlDetail.Dock = DockStyle.Fill;
			_gridDetail = new TrGrid();
			_gridDetail.Init(_srcDetail,parent.DsFmt);
			_gridDetail.InnerGrid.Dock = DockStyle.Fill;
			_gridDetail.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			foreach(DataGridViewColumn dgvc in _gridDetail.InnerGrid.Columns)
			{
				if(dgvc.Name.Equals("food_code"))
					dgvc.FillWeight = 100;
				else
					dgvc.FillWeight = 50;
			}

			// The delete column reuses the name "btncol", which procCellDel matches in the detail
			// grid.
			btncol = new DataGridViewButtonColumn();
			btncol.Text = "删除";
			btncol.HeaderText = "操作";
			btncol.Name = "btncol";
			btncol.UseColumnTextForButtonValue = true;
			btncol.CellTemplate.Style.BackColor = Color.LightSalmon;
			btncol.FillWeight = 50;
			_gridDetail.InnerGrid.Columns.Add(btncol);
			this._gridDetail.InnerGrid.CellClick+=new DataGridViewCellEventHandler(procCellDel);
			_gridDetail.InnerGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			_pnlDetail.Controls.Add(_gridDetail.InnerGrid);
			_lblDetail = new Label();
			_lblDetail.Text = "入库明细";
			_lblDetail.Font = lf;
			_lblDetail.Dock = DockStyle.Top;
			_lblDetail.TextAlign = ContentAlignment.MiddleLeft;
			_pnlDetail.Controls.Add(_lblDetail);

			this._spCnt.Panel2.Controls.Add(_pnlDetail);

			Label lblSum = new Label();
			lblSum.Text = "数量";
			lblSum.TextAlign = ContentAlignment.MiddleCenter;
			Label lblRemark = new Label();
			lblRemark.Text = "备注";
			lblRemark.TextAlign = ContentAlignment.MiddleCenter;
			
			_edtSum = new TextBox();
			_edtSum.ReadOnly = true;
			_edtRemark = new TextBox();

			// Four columns sized 20/30/20/30 percent hold the quantity label, the read-only total,
			// the remark label and the remark box.
			_pnlSum = new TableLayoutPanel();
			_pnlSum.Dock = DockStyle.Fill;
			_pnlSum.ColumnCount = 4;
			_pnlSum.RowCount = 1;
			_pnlSum.Height = 30;
			_pnlSum.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,20));
			_pnlSum.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,30));
			_pnlSum.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,20));
			_pnlSum.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,30));
			_pnlSum.Controls.Add(lblSum,0,0);
			_pnlSum.Controls.Add(_edtSum,1,0);
			_pnlSum.Controls.Add(lblRemark,2,0);
			_pnlSum.Controls.Add(_edtRemark,3,0);

			_pnlSum1 = new Panel();
			_pnlSum1.Dock = DockStyle.Bottom;
			_pnlSum1.Height = 32;
			Panel pnlBase = new Panel();
			pnlBase.BorderStyle = BorderStyle.FixedSingle;
			pnlBase.Dock = DockStyle.Fill;
			pnlBase.Controls.Add(_pnlSum);
			Panel pnlTop = new Panel();
			pnlTop.Height = 2;
			pnlTop.Dock = DockStyle.Top;
			_pnlSum1.Controls.Add(pnlBase);
			_pnlSum1.Controls.Add(pnlTop);
			this._spCnt.Panel2.Controls.Add(_pnlSum1);

			Button btnOk = new Button();
			btnOk.Text = "保存[F5]";
			btnOk.Width = 120;
			btnOk.Click+=new EventHandler(this.procOk);
			Button btnCancel = new Button();
			btnCancel.Text = "取消[ESC]";
			btnCancel.Width = 120;
			btnCancel.Click+=new EventHandler(this.procCancel);
			this._pnlCtl.RowCount = 1;
			this._pnlCtl.Padding = new Padding(10);
			this._pnlCtl.ColumnCount = 5;
			this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,20));
			this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,20));
			this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,20));
			this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,20));
			this._pnlCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,20));
			this._pnlCtl.Height = 60;
			// Five equal columns with the buttons in columns 1 and 3 leave gaps at the edges and
			// between the two buttons.
			this._pnlCtl.Controls.Add(btnOk,1,0);
			this._pnlCtl.Controls.Add(btnCancel,3,0);
			this.KeyDown +=new KeyEventHandler(InvInForm_KeyDown);
			// KeyPreview sends F5 and Esc to the form's KeyDown even while a grid cell has focus.
			KeyPreview = true;
			// For an update the detail source already holds saved lines, so the total is computed
			// before the user changes anything.
			refreshSum();
			restoreWinState();
			DataRow dr1 = ((DataRowView)_srcOrder.Current).Row;
			StrRemark =dr1["remark"].ToString();
		}

		/// <summary>
		/// Double-clicking a data cell adds the menu row as a detail line, like the Add button but
		/// without resetting the menu quantity. Header cells and the button column are ignored. It
		/// relies on the click having moved _srcMenu.Current to that row.
		/// </summary>
		private void InnerGrid_CellDoubleClick(object sender,DataGridViewCellEventArgs e)
		{
			if(e.RowIndex <0)
			{
				 return;
			}
			if(e.ColumnIndex< 0)
			{
				return;
			}

			string colName = this._gridMenu.InnerGrid.Columns[e.ColumnIndex].Name;
			if(colName.Equals("btncol"))
				return;
			DataRowView menuDr = (DataRowView)_srcMenu.Current;
			// AddNew followed by EndEdit commits the new line at once, so refreshSum sees it.
			DataRowView detailDr = (DataRowView)_srcDetail.AddNew();
			detailDr["food_code"]= menuDr["item_code"];
			detailDr["food_code.text"]= menuDr["item_name"];
			detailDr["qty"] = menuDr["quantity"];
			_srcDetail.EndEdit();
			_gridDetail.InnerGrid.ClearSelection();
			refreshSum();
		}

		private void InvInForm_KeyDown(object sender,KeyEventArgs e)
		{
			// The handlers get null arguments; procOk and procCancel never read them.
			if(e.KeyCode==Keys.F5)
			{
				this.procOk(this,null);
				return;
			}
			if(e.KeyCode==Keys.Escape)
				this.procCancel(this,null);
		}

		public void foodTypeChange(Object sender,EventArgs arg)
		{
			// With nothing selected, the filter is cleared and every menu item shows again.
			if(_lvFoodType.SelectedItems.Count==0)
			{
				_menuView.RowFilter=null;
				_lblMenu.Text = "全部";
				return;
			}
			// Single quotes are doubled for the filter expression's string literal. For example,
			// code A'1 becomes item_type = 'A''1'.
			_menuView.RowFilter = "item_type = '"+_lvFoodType.SelectedItems[0].SubItems[1].Text.Replace("'","''")+"'";
			_lblMenu.Text = _lvFoodType.SelectedItems[0].Text;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			_gridMenu.InnerGrid.Width = this.Width/2;
		}

		public void procOk(Object sender,EventArgs args)
		{
			// Clone copies only the schema, so the request carries exactly one order row holding
			// the current order's values.
			DataTable tbmain = (DataTable)_srcOrder.DataSource;
            DataTable tbrtn  = tbmain.Clone();
            DataRow drmain   = tbrtn.NewRow();
			tbrtn.Rows.Add(drmain);

			DataRow dr = ((DataRowView)_srcOrder.Current).Row;
			// The remark goes into the bound row first, so both the request copy and the local row
			// carry it.
			dr["remark"] = this.StrRemark;
			DataFuns.USDataRowCopy(dr,drmain);

            DataTable tbline = (DataTable)_srcDetail.DataSource;
            // Copy takes the rows together with their row states, so the server receives the
            // detail lines as they stand in the binding's table.
            DataTable tbreq = tbline.Copy();

            TrPackage rqpkg=new TrPackage(_parent.TranCode,_parent.CurrentFun);
            rqpkg.TranDataSet.Tables.Add(tbrtn);
            rqpkg.TranDataSet.Tables.Add(tbreq);

			try
			{
				TrPackage rspkg = ClientCtx.DEFAULT.CliComm.callTran(rqpkg);
                // The reply's order table is found by the local table's name. Its first row is
                // copied back to pick up fields the server filled in, and AcceptChanges then marks
                // the local order as saved.
                tbrtn = rspkg.TranDataSet.Tables[tbmain.TableName];
                drmain = tbrtn.Rows[0];

				//copy auto field
				DataFuns.USDataRowCopy(drmain,dr);
                tbmain.AcceptChanges();
                _rtnCode="ok";
                this.Close();

			}
			catch(Exception e)
			{
                // On failure the dialog stays open with _rtnCode unchanged, so the user can retry
                // or cancel. The remark already written to the bound row stays there.
                MessageBox.Show(e.Message,"提交出错");
			}
		}

		public void procCancel(Object sender,EventArgs args)
		{
			this._rtnCode="cancel";
			this.Close();

		}

		/// <summary>
		/// Saves the maximized state on every close. A close that did not go through Ok or Cancel
		/// is reported as "cancel".
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			saveWinState();
			if(this._rtnCode==null)
				this._rtnCode="cancel";
		}

		//处理删除按键
		public void procCellDel(Object sender,DataGridViewCellEventArgs arg)
		{
			if(arg.RowIndex<0)
				return;
			if(arg.ColumnIndex< 0)
			{
				return;
			}
			string colName = this._gridDetail.InnerGrid.Columns[arg.ColumnIndex].Name;
			if(colName.Equals("btncol"))
				this._gridDetail.InnerGrid.Rows.RemoveAt(arg.RowIndex);
			refreshSum();
		}

		/// <summary>
		/// Adds the menu row as a detail line, then resets the menu quantity to 1. For example,
		/// typing 3 and pressing Add gives a line with qty 3, and the menu row shows 1 again for
		/// the next add.
		/// </summary>
		public void procCellAdd(Object sender,DataGridViewCellEventArgs arg)
		{
			if(arg.RowIndex<0)
				return;
			if(arg.ColumnIndex<0)
			{
				return;
			}
			string colName = this._gridMenu.InnerGrid.Columns[arg.ColumnIndex].Name;
			if(colName.Equals("btncol"))
			{
				//add to detail
				DataRowView menuDr = (DataRowView)_srcMenu.Current;
				DataRowView detailDr = (DataRowView)_srcDetail.AddNew();
				detailDr["food_code"]= menuDr["item_code"];
				detailDr["food_code.text"]= menuDr["item_name"];
				detailDr["qty"] = menuDr["quantity"];
				_srcDetail.EndEdit();
				_gridDetail.InnerGrid.ClearSelection();
				menuDr.BeginEdit();
				menuDr["quantity"] = 1.0M;
				menuDr.EndEdit();
			}
			refreshSum();
		}

		/// <summary>
		/// Adds up qty over every row the detail binding exposes. Lines of 3 and 1.5 show "4.5".
		/// The decimal cast throws if any qty is DBNull.
		/// </summary>
		public  void refreshSum()
		{
			decimal sum= 0.0M;
			foreach (DataRowView dr in _srcDetail)
				sum +=(decimal)dr["qty"];
			this._edtSum.Text = sum.ToString();
		}

		/// <summary>
		/// Stores "true" or "false" under one config key; restoreWinState maximizes only when it
		/// reads back "true".
		/// </summary>
		protected void  saveWinState()
		{
			if(WindowState==FormWindowState.Maximized)
				ClientConfig.DEFAULT.setConfig("winstate/invindlg.maxmize","true");
			else
				ClientConfig.DEFAULT.setConfig("winstate/invindlg.maxmize","false");

		}

		protected void restoreWinState()
		{
			if(ClientConfig.DEFAULT.getConfig("winstate/invindlg.maxmize").Equals("true"))
				this.WindowState = FormWindowState.Maximized;
		}

	}

	/// <summary>
	/// Opens InvInForm for new and edited stock-in bills and undoes the order changes when the
	/// dialog returns "cancel".
	/// </summary>
	public class TrFormInvIn:TrForm3{

		public override void Init(DataSet dscnt,DataSet dsfmt)
		{

			base.Init(dscnt,dsfmt);
		}

		public override void procInsert()
		{
			TrBindingSrc bindingOrder = this.BindingSrcs[this.MainTable];
			bindingOrder._allowRemove = true;
			// The new order row starts in the INIT state, which procUpdate later requires before
			// it allows edits.
			DataRowView drOrder = (DataRowView)bindingOrder.AddNew();
			drOrder["state"]=(int)SEL_iobill_state.INIT;
			bindingOrder.EndEdit();
			TrBindingSrc bindingDetail = this.BindingSrcs["inv_inline"];
			bindingDetail._allowRemove = true;

			// The detail table is emptied and accepted so the dialog starts with no lines left
			// over from the previously shown bill.
			DataTable tb = (DataTable)bindingDetail.DataSource;
			tb.Clear();
			tb.AcceptChanges();

			InvInForm inl = new InvInForm();
			inl.Init(this,bindingOrder,bindingDetail);
			inl.MinimumSize = new Size(800,600);
			inl._spCnt.SplitterDistance = 400;
			// CurrentFun is set before ShowDialog because procOk reads it as the function name of
			// the save request.
			this.CurrentFun="insert";
			inl.StartPosition = FormStartPosition.CenterScreen;
			inl.ShowDialog();
			string rtnCode = inl.ReturnCode;
			inl.Dispose();

			// A cancelled insert removes the order row added above. _allowRemove stays enabled
			// until this point so the removal is permitted.
			if(rtnCode.Equals("cancel"))
			{
				bindingOrder.RemoveCurrent();
			}
			bindingDetail._allowRemove = false;
            bindingOrder._allowRemove=false;

			// After the dialog, the child grid's navigator delete button is turned off, so detail
			// lines can only be removed inside the dialog.
			TrGridChild cg = this._childGrids["inv_inline"];
			cg.InnerNavigator.DeleteItem.Enabled=false;
		}

		public override void procUpdate()
		{
			TrBindingSrc bindingOrder = this.BindingSrcs[this.MainTable];
			TrBindingSrc bindingDetail = this.BindingSrcs["inv_inline"];
			DataRowView drOrder = (DataRowView)bindingOrder.Current;
			// Only bills still in the INIT state may be edited; otherwise the assertion stops the
			// update with the message "the bill is not in [initial] state and cannot be modified".
			Exp.assertTrue((int)drOrder["state"] == (int)SEL_iobill_state.INIT, "单据不在[初始]状态，不能修改");
			bindingDetail._allowRemove = true;
			TrGridChild grdchild = this._childGrids["inv_inline"];
			// The saved lines for the current order are reloaded before the dialog opens, so it
			// edits the stored detail rows.
			grdchild.refreshData();
			InvInForm inl = new InvInForm();
			inl.Init(this,bindingOrder,bindingDetail);
			inl.MinimumSize = new Size(800,600);
			inl._spCnt.SplitterDistance = 400;
			this.CurrentFun="update";
			inl.StartPosition = FormStartPosition.CenterScreen;
			inl.ShowDialog();
			string rtnCode = inl.ReturnCode;
			inl.Dispose();
			// A cancelled edit drops the unsaved remark and reloads the saved lines.
			if(rtnCode.Equals("cancel"))
			{
				drOrder.Row.RejectChanges();
				grdchild.refreshData();
			}

            bindingDetail._allowRemove = false;
            grdchild.InnerNavigator.DeleteItem.Enabled = false;
		}
	}
}
