/*
 * Supplies an order-form subclass that answers the "callform" function by passing the current
 * main-table row to the main form, and a panel that edits the customer part of an order. The panel
 * must be built with Init1 first, which creates every control, lays out the grid and binds the
 * type, region and source lists from the format dataset. Then Init2 (look up by phone, or free
 * entry) or Init3 (load from an existing order) fills it. Customer lookups go to the server
 * through the shared client communicator, and the returned customer and address tables are kept in
 * _tbCust and _tbAddr. saveToTb writes the edited values back into the first row of _tbCust,
 * creating the table or row when absent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;


using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.Client;

using Taldaria.CustControls;


namespace Taldaria.Waimai.Client {
	public class TrFormCalled : TrForm2 {
			
		/// <summary>
		/// Only "callform" is handled here; every other function name falls through to the base
		/// form's processing.
		/// </summary>
		public override  void  procProc () {
			if (CurrentFun.Equals ("callform")) {
				procOpenCallForm (); 
			}
			else base.procProc ();
		}
		/// <summary>
		/// The main form is cast to FormMain, so this path needs a FormMain host; the row handed
		/// over is the one under the main table's binding cursor.
		/// </summary>
		public void procOpenCallForm () {
			TrBindingSrc bindSrc = BindingSrcs[MainTable];
			// With no current row, as on an empty table, nothing is opened.
			if (bindSrc.Current == null) return;
			DataRow dr = ((DataRowView)bindSrc.Current).Row;
			((FormMain)(MainForm)).ShowCallForm (dr);
		}
	}

	public class CustPanel : Panel {

		/// <summary>
		/// Format dataset kept from Init1; the selection views for the three drop-down lists are
		/// built from it.
		/// </summary>
		DataSet _dsfmt;

		TableLayoutPanel _pnlLayout;

		Label _lblCustId, _lblCustName, _lblPhone, _lblAddr;
		Label _lblReserv, _lblRemark, _lblCustRmk, _lblCustType, _lblCustRegion, _lblRsc, _lblCardNo;

		TextBox _edtCustName, _edtPhone, _edtRemark, _edtCustRmk, _edtCardNo;
		TrKeyCombo _edtCustId;
		DateTimePicker _edtReserv;
		ComboBox  _comboType, _comboRegion, _comboAddr, _comboRsc;

		public DataTable _tbCust, _tbAddr;  // 选择客户时，记录返回结果。

		public DataTable TbCust { get { return _tbCust; } }

		public DataTable TbAddr { get{ return _tbAddr ; } }
		/// <summary>
		/// The customer id goes through the key combo's KeyValue, not through its displayed text.
		/// </summary>
		public string CustId { get { return _edtCustId.KeyValue; } set { _edtCustId.KeyValue = value; }  }
		public string CustName { get { return _edtCustName.Text; } set { _edtCustName.Text = value; } }
		public string PhoneNum { get { return _edtPhone.Text; } set { _edtPhone.Text = value; } }
		public string CardNo { get { return _edtCardNo.Text; } set { _edtCardNo.Text = value; } }
		public string Remark { get { return _edtRemark.Text; } set { _edtRemark.Text = value; } }

		public DateTime ReservTime { get { return _edtReserv.Value; } set { _edtReserv.Value = value; } }

		public string CustRmk { get { return _edtCustRmk.Text; } set { _edtCustRmk.Text = value; } }

		public string Address { get { return _comboAddr.Text; } set { _comboAddr.Text = value; } }

		/// <summary>
		/// These read SelectedValue, which is the item_code column bound in Init1, not the
		/// displayed item_name; with no selection the cast yields null.
		/// </summary>
		public string CustType {	get { return (string ) _comboType.SelectedValue ; } 
									set { _comboType.SelectedValue = value ; } }
		public string CustRegion {  get { return (string) _comboRegion.SelectedValue; }
									set { _comboRegion.SelectedValue = value; } }

		public string OrderRsc {	get { return (string) _comboRsc.SelectedValue; }
									set { _comboRsc.SelectedValue = value; } }

		/// <summary>
		/// Creates all child controls, so it must run before Init2, Init3, saveToTb or any property
		/// here.
		/// </summary>
		public void  Init1 (DataSet dsfmt) {
			_dsfmt = dsfmt;
			_pnlLayout = new TableLayoutPanel () ;
			_pnlLayout.Dock = DockStyle.Fill;
			Controls.Add (_pnlLayout);

			TextLayout txtLayout = new TextLayout (12, 24, 2);

			_lblCustId = OrderOutForm.crtLable1 ("客户编号") ;
			_lblCustName = OrderOutForm.crtLable1 ("客户名称");
			_lblPhone = OrderOutForm.crtLable1( "客户电话" );
			_lblCustType = OrderOutForm.crtLable1 ("客户类别") ;
			_lblCustRegion = OrderOutForm.crtLable1 ("客户区域");

			_lblAddr = OrderOutForm.crtLable1("客户地址");

			_lblReserv = OrderOutForm.crtLable1("预约时间");
			_lblCustRmk = OrderOutForm.crtLable1("客户备注");

			_lblRemark = OrderOutForm.crtLable1("单据备注");

			_lblCardNo = OrderOutForm.crtLable1("会员卡号");
			_lblRsc = OrderOutForm.crtLable1("订单来源") ;

			_edtCustId = new TrKeyCombo ();
			_edtCustId.Dock = DockStyle.Fill;
			_edtCustId.ShowNameLeave = false;
			// Binds the key combo to customer id with customer name as its companion column; the
			// name display is switched off.
			_edtCustId.Init("customer.cust_id", "customer.cust_name" );
			_edtCustId.ShowName  = false;

			_edtCustName = new TextBox ();
			_edtCustName.Dock = DockStyle.Fill;

			_edtPhone = new TextBox ();
			_edtPhone.Dock = DockStyle.Fill;

			_edtCardNo = new TextBox();
			_edtCardNo.Dock = DockStyle.Fill;

			_comboType = new ComboBox  ();
			_comboType.Dock = DockStyle.Fill;

			_comboRegion = new ComboBox  ();
			_comboRegion.Dock = DockStyle.Fill;

			_comboAddr = new ComboBox ();
			_comboAddr.Dock = DockStyle.Fill ;

			_comboRsc = new ComboBox ();
			_comboRsc.Dock = DockStyle.Fill;

			_edtReserv = new DateTimePicker ();
			_edtReserv.Dock = DockStyle.Fill;
			_edtReserv.Format = DateTimePickerFormat.Custom;
			// The custom format includes seconds, so the reservation time is edited down to the
			// second.
			_edtReserv.CustomFormat = "yyyy-MM-dd HH:mm:ss";

			_edtCustRmk = new TextBox ();
			_edtCustRmk.Dock = DockStyle.Fill;

			_edtRemark = new TextBox ();
			_edtRemark.Dock = DockStyle.Fill;


			// Seven equal rows (100/7 ≈ 14.2857 percent each) and four columns of 18/32/18/32
			// percent, giving two label-editor pairs per row that add up to 100 percent.
			_pnlLayout.RowCount = 7;
			_pnlLayout.ColumnCount = 4 ;

			_pnlLayout.RowStyles.Add (new RowStyle (SizeType.Percent , 14.2857F));
			_pnlLayout.RowStyles.Add (new RowStyle (SizeType.Percent , 14.2857F));
			_pnlLayout.RowStyles.Add (new RowStyle (SizeType.Percent , 14.2857F));
			_pnlLayout.RowStyles.Add (new RowStyle (SizeType.Percent , 14.2857F));
			_pnlLayout.RowStyles.Add (new RowStyle (SizeType.Percent , 14.2857F));
			_pnlLayout.RowStyles.Add (new RowStyle (SizeType.Percent , 14.2857F));
			_pnlLayout.RowStyles.Add (new RowStyle (SizeType.Percent , 14.2857F));

			_pnlLayout.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 18)) ;
			_pnlLayout.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 32)) ;
			_pnlLayout.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 18)) ;
			_pnlLayout.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 32)) ;

			_pnlLayout.Controls.Add (_lblCustId, 0, 0);
			_pnlLayout.Controls.Add (_edtCustId, 1, 0); 
			_pnlLayout.Controls.Add (_lblCustName, 2, 0 );
			_pnlLayout.Controls.Add (_edtCustName, 3, 0);

			_pnlLayout.Controls.Add(_lblPhone, 0, 1);
			_pnlLayout.Controls.Add(_edtPhone, 1, 1);
			_pnlLayout.Controls.Add(_lblReserv, 2, 1);
			_pnlLayout.Controls.Add(_edtReserv, 3, 1);

			_pnlLayout.Controls.Add(_lblCustType, 0, 2);
			_pnlLayout.Controls.Add (_comboType, 1, 2);
			_pnlLayout.Controls.Add( _lblCustRegion, 2, 2);
			_pnlLayout.Controls.Add( _comboRegion, 3, 2);

			_pnlLayout.Controls.Add(_lblAddr, 0, 3);
			_pnlLayout.Controls.Add(_comboAddr, 1, 3);

			_pnlLayout.Controls.Add(_lblCustRmk, 0, 4);
			_pnlLayout.Controls.Add(_edtCustRmk, 1, 4);

			_pnlLayout.Controls.Add(_lblRemark, 0, 5);
			_pnlLayout.Controls.Add(_edtRemark, 1, 5);

			_pnlLayout.Controls.Add(_lblRsc, 0, 6);
			_pnlLayout.Controls.Add(_comboRsc, 1, 6);
			_pnlLayout.Controls.Add(_lblCardNo, 2, 6);

			_pnlLayout.Controls.Add(_edtCardNo, 3, 6);

			// Rows 3, 4 and 5 hold a single pair, so their editors span columns 1 to 3.
			_pnlLayout.SetColumnSpan(_edtCustRmk, 3);
			_pnlLayout.SetColumnSpan(_comboAddr, 3);
			_pnlLayout.SetColumnSpan(_edtRemark, 3);

			// The panel height comes from txtLayout for 5 lines; the grid rows then share that
			// height by their percentages.
			this.Height = txtLayout.calcHeight (5);

			BorderStyle = BorderStyle.Fixed3D;

			// DropDownList style limits each list to its listed items, so SelectedValue is a
			// listed item_code or null.
			DataView comboTypeView = TrForm2.crtSeleView (_dsfmt, "sel_cust_type") ;
			_comboType.DataSource = comboTypeView;
			_comboType.ValueMember = "item_code";
			_comboType.DisplayMember = "item_name";
			_comboType.DropDownStyle = ComboBoxStyle.DropDownList ;

			DataView comboRegionView = TrForm2.crtSeleView(_dsfmt, "sel_cust_region");
			_comboRegion.DataSource = comboRegionView;
			_comboRegion.ValueMember = "item_code";
			_comboRegion.DisplayMember = "item_name";
			_comboRegion.DropDownStyle = ComboBoxStyle.DropDownList;

			DataView comboRscView = TrForm2.crtSeleView(_dsfmt, "sel_order_rsc");
			_comboRsc.DataSource = comboRscView;
			_comboRsc.ValueMember = "item_code";
			_comboRsc.DisplayMember = "item_name";
			_comboRsc.DropDownStyle = ComboBoxStyle.DropDownList;
		}	
		/// <summary>
		/// A non-null phone locks the phone and id fields and looks the customer up at once. A null
		/// phone leaves both editable and attaches handlers, so leaving the phone box or choosing a
		/// customer in the key combo refills the panel.
		/// </summary>
		public void  Init2  ( string  phone ) {
			if (phone != null) {
				_edtCustId.ReadOnly = true;
				_edtPhone.ReadOnly = true;
				PhoneNum = phone;
				getCustByPhone (phone);
			}
			else {
				_edtCustId.ReadOnly = false;
				_edtPhone.ReadOnly = false;
				_edtPhone.LostFocus += new EventHandler (_edtPhone_LostFocus);
				_edtCustId.MyRefresh += new EventHandler(_edtCustId_MyLeave)  ;
				_edtCustId.MyLeave += new EventHandler(_edtCustId_MyLeave)  ;
			}
		}

		/// <summary>
		/// Skips the lookup when the box is read-only or the phone text is empty.
		/// </summary>
		private void _edtPhone_LostFocus(object sender, EventArgs e) {
			if (_edtPhone.ReadOnly) return;
			if (PhoneNum.Length > 0) {
				getCustByPhone (PhoneNum);
			}
		}


		/// <summary>
		/// Copies remark, reservation time and source straight from the order row, then asks the
		/// server for that order's customer and addresses. Throws Exp when no customer row comes
		/// back.
		/// </summary>
		public void Init3(DataRow order) {
			_edtCustId.MyRefresh += new EventHandler(_edtCustId_MyLeave)  ;
			_edtCustId.MyLeave += new EventHandler(_edtCustId_MyLeave)  ;
			Remark = (string)order["remark"];
			ReservTime = (DateTime)order["reserv_time"];
			OrderRsc = (string)order["resource"];

			// Clone copies only the schema, so the request carries just this one order row.
			DataTable readTb = order.Table.Clone();
			DataRow readRow = readTb.NewRow();
			DataFuns.USDataRowCopy(order, readRow);
			readTb.Rows.Add(readRow);
			TrPackage reqPack = new TrPackage("out_order", "get_cust_by_order");
			reqPack.TranDataSet.Tables.Add(readTb);
			TrPackage resPack = ClientCtx.DEFAULT.CliComm.callTran(reqPack);
			_tbCust = resPack.TranDataSet.Tables["customer"];
			// A DataTable can belong to only one DataSet, so removing it from the response frees
			// it to be kept and bound on its own.
			resPack.TranDataSet.Tables.Remove(_tbCust);
			_tbAddr = resPack.TranDataSet.Tables["cust_addr"];
			resPack.TranDataSet.Tables.Remove(_tbAddr);
			if (_tbCust.Rows.Count > 0) {
				DataRow rowCust = _tbCust.Rows[0];
				CustId = rowCust["cust_id"].ToString();
				CustName = (string)rowCust["cust_name"];
				PhoneNum = (string)rowCust["phone_num"];
				CustType = (string)rowCust["cust_type"];
				CustRegion = (string)rowCust["cust_region"];
				CustRmk = (string)rowCust["remark"];
				CardNo = (string)rowCust["card_no"];
				_comboAddr.DataSource = _tbAddr;
				_comboAddr.DisplayMember = "addr";
				// Boxed values are compared with Equals, so the types must match as well: a boxed
				// int 5 does not equal a boxed long 5.
				foreach (DataRow addrrow in _tbAddr.Rows) {
					if (addrrow["addr_id"].Equals(order["address"])) {
						Address = (string)addrrow["addr"];
						break;
					}
				}
			}
			else {
				throw new Taldaria.Misc.Exp ("找不到客户信息");
			}
		}
		/// <summary>
		/// Handles both MyRefresh and MyLeave. Null args are ignored; otherwise the args must be a
		/// RefreshEventArg whose _row holds the chosen customer. Fields are filled from that row,
		/// then the customer's addresses are fetched by id and the default one is selected.
		/// </summary>
		private void _edtCustId_MyLeave(object sender, EventArgs e) {
			if (e == null) return;
			RefreshEventArg ev = (RefreshEventArg)e;
			DataRow custRow = ev._row;
			CustId = custRow["cust_id"].ToString();
			CustName = (string)custRow["cust_name"];
			PhoneNum = (string)custRow["phone_num"];
			CustType = (string)custRow["cust_type"];
			CustRegion = (string)custRow["cust_region"];
			CustRmk = (string)custRow["remark"];
			CardNo = (string)custRow["card_no"];
			TrPackage comreq = new TrPackage("out_order", "get_cust_addr");
			comreq.addObject("cust_id", custRow["cust_id"]);
			TrPackage comres = ClientCtx.DEFAULT.CliComm.callTran(comreq);
			_tbAddr = comres.TranDataSet.Tables["cust_addr"];
			_comboAddr.DataSource = _tbAddr;
			_comboAddr.DisplayMember = "addr";
			_comboAddr.ValueMember = "addr_id";
			setDefAddr();
		}
		/// <summary>
		/// Selects the first address whose def_flag is 1; if none has it, the selection is left as
		/// it is. The cast requires def_flag to be an int column.
		/// </summary>
		private void  setDefAddr ()  {
			if (_tbAddr == null) return;
			foreach (DataRow row in _tbAddr.Rows) {
				if ((int)row["def_flag"] == 1) {
					_comboAddr.SelectedValue = row["addr_id"];
					break;
				}
			}
		}
		/// <summary>
		/// On a match, fills the fields from the first customer row and rebinds the address list.
		/// With no match, the fields and the combo keep what was typed, but _tbCust and _tbAddr now
		/// hold the empty response tables.
		/// </summary>
		private void getCustByPhone(string phone) {
			TrPackage reqPack = new TrPackage("out_order", "get_cust_by_phone");
			reqPack.addObject("phone", phone);
			TrPackage resPack = ClientCtx.DEFAULT.CliComm.callTran(reqPack);
			_tbCust  = resPack.TranDataSet.Tables["customer"];
			resPack.TranDataSet.Tables.Remove(_tbCust);
			_tbAddr = resPack.TranDataSet.Tables["cust_addr"];
			resPack.TranDataSet.Tables.Remove(_tbAddr);
			if (_tbCust.Rows.Count > 0) {
				DataRow rowCust = _tbCust.Rows[0];
				CustId = rowCust["cust_id"].ToString();
				CustName = (string)rowCust["cust_name"];
				PhoneNum = (string)rowCust["phone_num"];
				CustType = (string)rowCust["cust_type"];
				CustRegion = (string)rowCust["cust_region"];
				CustRmk = (string)rowCust["remark"];
				CardNo = (string)rowCust["card_no"];

				_comboAddr.DataSource = _tbAddr;
				_comboAddr.DisplayMember = "addr";
				_comboAddr.ValueMember = "addr_id";
				setDefAddr();
			}
		}
		/// <summary>
		/// If no lookup has run, _tbCust is null and a fresh customer table is taken from the model
		/// cache. If the table is empty, for example after a phone search with no match, one
		/// initialized row is added before it is filled. Only row 0 is ever written.
		/// </summary>
		public void saveToTb ()  {
			if (_tbCust == null) {
				_tbCust = ModelCashe.DEFAULT.newTable ("customer") ;
			}
			DataRow row;
			if (_tbCust.Rows.Count == 0 ) {
				row = _tbCust.NewRow();
				DataFuns.InitDataRow (row);
				_tbCust.Rows.Add(row);
			}
			DataRow datarow = _tbCust.Rows[0];
			datarow["cust_id"] = MyConvert.toInt32(CustId) ;
			datarow["cust_name"] = CustName ;
			datarow["phone_num"] = PhoneNum ;
			datarow["cust_type"] = CustType ;
			datarow["cust_region"] = CustRegion;
			datarow["remark"] = CustRmk ;
			datarow["card_no"] = CardNo;
		}
	}
}
