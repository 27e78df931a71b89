/*
 * Drives a delivery-order screen whose toolbar commands arrive through CurrentFun, which
 * procUpdate, procProc, procPrint and procCustom each switch on. New and existing orders are
 * edited in an OrderOutForm dialog that shares this form's main binding source and its "outo_item"
 * binding source; the dialog's ReturnCode then decides whether the "prov" command, and possibly
 * "print", runs next. Batch actions work on the selected grid rows: "pos" totals their amounts for
 * confirmation, and "deliver" sends copies of them to a server transaction and copies the reply
 * back into the bound rows. Printing builds text from format tables and sends it to a preview
 * window or to the print thread. BtnDelCell is a grid button cell whose caption depends on the
 * state of its row.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.CustControls;
using Taldaria.Client;
using Taldaria.Waimai.Model;

namespace Taldaria.Waimai.Client
{
	/// <summary>
	/// 外卖订单处理
	/// </summary>
	public class TrFormOrderOut : TrForm3
	{
		//----------------------------------------------------
		override public void ShowForm()
		{
			base.ShowForm();
			// The deliver button stays visible only when opt_deliver is exactly "true". The
			// comparison is case-sensitive, so any other value hides the button.
			if(!ClientCtx.DEFAULT.PropSysInfo["opt_deliver"].Equals("true"))
			{
				_toolFuns.getCommand("deliver").Button.Visible = false;
			}
		}
		//----------------------------------------------------
		public override void procInsert()
		{
			// A blank master row is added and committed before the dialog opens, so the dialog
			// edits the current row. _allowRemove is raised so a cancelled order can be dropped
			// with RemoveCurrent, and it is lowered again after the dialog closes.
			TrBindingSrc bindSrcOut = BindingSrcs[base.MainTable];
			bindSrcOut._allowRemove = true;
			bindSrcOut.AddNew();
			bindSrcOut.EndEdit();

			TrBindingSrc bindSrcItem = BindingSrcs["outo_item"];
			bindSrcItem._allowRemove = true;

			// Empties the shared item table so a new order starts with no lines and no pending
			// changes.
			DataTable tabItem = (DataTable)bindSrcItem.DataSource;
			tabItem.Clear();
			tabItem.AcceptChanges();

			OrderOutForm form = new OrderOutForm();
			form.Init1(this, bindSrcOut, bindSrcItem);
			form.Init2(null);
			form.MinimumSize = new Size(800, 600);
			form._spCnt.SplitterDistance = 400;
			this.CurrentFun = "insert";
			form.StartPosition = FormStartPosition.CenterScreen;
			form.ShowDialog();
			// "cancel" discards the new row. "okprov" runs the prov command. "okprint" runs prov
			// and then print. Any other code keeps the row and runs no further command.
			if(form.ReturnCode.Equals("cancel"))
			{
				bindSrcOut.RemoveCurrent();
			}
			bindSrcItem._allowRemove = false;
			bindSrcOut._allowRemove = false;
			TrGridChild child_grid = _childGrids["outo_item"];
			child_grid.InnerNavigator.DeleteItem.Enabled = false;
			if(form.ReturnCode.Equals("okprov"))
			{				
				// Print runs only after prov, and procPrint rejects any row whose status is below
				// PROV.
				this.ProcCommand(new TrCommand(this, "prov", "proc"));
			}
			else if(form.ReturnCode.Equals("okprint"))
			{
				this.ProcCommand(new TrCommand(this, "prov", "proc"));
				this.ProcCommand(new TrCommand(this, "print", "print"));
			}
			form.Dispose();
		}
		//----------------------------------------------------
		public void procCallInsert(string phone)
		{
			TrBindingSrc bindSrcOut = BindingSrcs[base.MainTable];
			bindSrcOut._allowRemove = true;
			bindSrcOut.AddNew();
			bindSrcOut.EndEdit();

			TrBindingSrc bindSrcItem = BindingSrcs["outo_item"];
			bindSrcItem._allowRemove = true;

			DataTable tabItem = (DataTable)bindSrcItem.DataSource;
			tabItem.Clear();
			tabItem.AcceptChanges();

			OrderOutForm form = new OrderOutForm();
			form.Init1(this, bindSrcOut, bindSrcItem);
			form.Init2(phone);
			form.MinimumSize = new Size(800, 600);
			form._spCnt.SplitterDistance = 400;
			this.CurrentFun = "insert";
			form.StartPosition = FormStartPosition.CenterScreen;
			form.ShowDialog();
			if (form.ReturnCode.Equals("cancel"))
			{
				bindSrcOut.RemoveCurrent();
			}
			form.Dispose();
			bindSrcItem._allowRemove = false;
			bindSrcOut._allowRemove = false;
			TrGridChild child_grid = _childGrids["outo_item"];
			child_grid.InnerNavigator.DeleteItem.Enabled = false;
			if (form.ReturnCode.Equals("okprov"))
			{
				this.ProcCommand(new TrCommand(this, "prov", "proc"));
			}
			else if (form.ReturnCode.Equals("okprint"))
			{
				this.ProcCommand(new TrCommand(this, "prov", "proc"));
				this.ProcCommand(new TrCommand(this, "print", "print"));
			}
		}
		//----------------------------------------------------
		public override void procUpdate()
		{
			// CurrentFun "update" opens the order dialog and "update2" falls back to the base
			// behaviour. Any other value does nothing.
			switch (CurrentFun)
			{
				case "update":
					{
						TrBindingSrc bindSrcOut = BindingSrcs[base.MainTable];
						TrBindingSrc bindSrcItem = BindingSrcs["outo_item"];

						DataRowView rowView = (DataRowView)bindSrcOut.Current;
						// Only orders in the INIT status can be edited. The cast requires the
						// status column to hold a boxed int; any other type throws
						// InvalidCastException.
						if ((int)rowView["status"] != (int)SEL_out_order_status.INIT)
							throw new Exp("单据不在[初始]状态，不能修改");

						bindSrcItem._allowRemove = true;

						TrGridChild child_grid = _childGrids["outo_item"];
						// The item grid is refreshed before bindSrcItem is handed to the dialog.
						child_grid.refreshData();

						OrderOutForm form = new OrderOutForm();
						form.Init1(this, bindSrcOut, bindSrcItem);
						form.Init3(rowView.Row);
						form.MinimumSize = new Size(800, 600);
						form._spCnt.SplitterDistance = 400;
						this.CurrentFun = "update";
						form.StartPosition = FormStartPosition.CenterScreen;
						form.ShowDialog();
						form.Dispose();
						bindSrcItem._allowRemove = false;
						child_grid.InnerNavigator.DeleteItem.Enabled = false;
						// After an edit, only "okprov" triggers a further command; "okprint" has
						// no effect here.
						if (form.ReturnCode.Equals("okprov"))
						{
							this.ProcCommand(new TrCommand(this, "prov", "proc"));
						}
					}
					break;
				case "update2":
					base.procUpdate();
					break;
			}
		}
		//----------------------------------------------------
		public override void procProc()
		{
			switch (CurrentFun)
			{
				// "other" is a no-op. Values this switch does not list go to base.procProc.
				case "other":
					break;
				case "pos":
					{
						DataGridViewRow[] rowArray = CtrlUtils.MyGetSelRows(base.MainGrid.InnerGrid);
						if(rowArray.Length==0)
							throw new Exp("请选择一行或多行");
						// Adds up the amount column of the selected rows for the confirmation
						// prompt. For example, rows of 12.50 and 30 show 42.50. Choosing Cancel
						// skips commitProc.
						decimal sum_amount = 0;
						foreach(DataGridViewRow row in rowArray)
						{
							DataRowView rowView = row.DataBoundItem as DataRowView;
							sum_amount += (decimal)rowView["amount"];
						}
						if(MessageBox.Show(string.Format("确定收款吗？合计金额：{0}",sum_amount), "确认", MessageBoxButtons.OKCancel)!=DialogResult.OK)
							break;
						commitProc();
					}
					break;
				case "deliver":
					{
						DataGridViewRow[] rowArray = CtrlUtils.MyGetSelRows(base.MainGrid.InnerGrid);
						if(rowArray.Length==0)
							throw new Exp("请选择一行或多行");
						TrDialog delivery_dlg = new TrDialog();
						// The deliverer picker is bound to the deliverd_by table. Closing it
						// without OK ends the command before anything is sent.
						delivery_dlg.Init(DsCnt.Tables["deliverd_by"],DsFmt);
						delivery_dlg.StartPosition = FormStartPosition.CenterScreen;
						if(delivery_dlg.ShowDialog()!=DialogResult.OK)
							break;

						//------
						DataTable tabCnt = _dsCnt.Tables[base.MainTable];
						// Clone copies only the schema, so the request carries copies of just the
						// selected orders. The bound rows stay untouched until the reply arrives.
						DataTable tabTmp = tabCnt.Clone();
						foreach(DataGridViewRow row in rowArray)
						{
							DataRowView rowView = row.DataBoundItem as DataRowView;
							DataRow tRow = tabTmp.NewRow();
							DataFuns.USDataRowCopy(rowView.Row, tRow);
							tabTmp.Rows.Add(tRow);
						}
						//------
						TrPackage trPkg = new TrPackage(base.TranCode, base.CurrentFun);
						trPkg.TranDataSet.Tables.Add(tabTmp);
						DataRowView deliverRowView = (DataRowView)delivery_dlg.TrBindSource.Current;
						// If no deliverer row is current, the command throws before the server is
						// called.
						if (deliverRowView == null)
							throw new Exp("请选择送餐员");
						trPkg.addObject("deliverd_by", deliverRowView["deliverd_by"]);
						TrPackage rtPkg = ClientCtx.DEFAULT.CliComm.callTran(trPkg);
						//------
						DataTable retTab = rtPkg.TranDataSet.Tables[base.MainTable];
						// Reply rows are matched to the selected rows by position: reply row n is
						// copied into the nth selected row. For example, with three rows selected,
						// reply row 0 goes to the first. If the reply has fewer rows than were
						// sent, Rows[cnt] throws.
						int cnt = 0;
						foreach(DataGridViewRow row in rowArray)
						{
							DataRow rtRow = retTab.Rows[cnt++];
							DataRowView rowView = row.DataBoundItem as DataRowView;
							DataFuns.USDataRowCopy(rtRow, rowView.Row);
						}
					}
					break;
				default:
					base.procProc();
					break;
			}
		}
		//----------------------------------------------------
		private string getListPrtDoc(string fmtname)
		{
			// Builds one document from a head section, one "main" section per selected row and a
			// tail. An empty selection fails the assertion after the head has been written, so no
			// text is returned.
			DataTable tabFmt=TextPrint.getTableFmt(fmtname);
			StringBuilder sb=new StringBuilder();
			StringWriter sw=new StringWriter(sb);
			TextPrint prt=new TextPrint(sw);			
			Dictionary<string,string> extFields = new Dictionary<string,string>();
			try
			{
				prt.PrintFmt(tabFmt, "head", new Hashtable());//打印表头
				DataGridViewRow[] rowArray = CtrlUtils.MyGetSelRows(base.MainGrid.InnerGrid);
				Exp.assertTrue(rowArray.Length>0,"请选择一行或多行");
				foreach(DataGridViewRow row in rowArray)
				{
					DataRowView rowView=row.DataBoundItem as DataRowView;
					prt.PrintFmt(tabFmt,"main",rowView.Row,extFields);
				}
				prt.PrintFmt(tabFmt,"tail",new Hashtable());			
			}
			finally
			{
				// Closing in finally releases the writer even when the assertion or a PrintFmt
				// call throws.
				prt.Close();
			}
			return sb.ToString();
		}
		//----------------------------------------------------
		public static Dictionary<string,string> initExtFlds()
		{
			// Sets each LOGO1..LOGO4 key to an image tag when its opt_logoN property is non-empty,
			// and to an empty string otherwise, so all four keys are always present. For example,
			// WorkDir C:\app with opt_logo1 a.bmp gives "[IMG@C:\app\logos\a.bmp]".
			Dictionary<string,string> extFields = new Dictionary<string,string>();
			PropTb propSys=ClientCtx.DEFAULT.PropSysInfo;
			string logo_dir=ClientConfig.DEFAULT.WorkDir+@"\logos";
			if(propSys["opt_logo1"].Length>0)
				extFields.Add("LOGO1",@"[IMG@"+logo_dir+@"\"+propSys["opt_logo1"]+@"]");
			else
				extFields.Add("LOGO1",string.Empty);

			if(propSys["opt_logo2"].Length>0)
				extFields.Add("LOGO2",@"[IMG@"+logo_dir+@"\"+propSys["opt_logo2"]+@"]");
			else
				extFields.Add("LOGO2",string.Empty);

			if(propSys["opt_logo3"].Length>0)
				extFields.Add("LOGO3",@"[IMG@"+logo_dir+@"\"+propSys["opt_logo3"]+@"]");
			else
				extFields.Add("LOGO3",string.Empty);

			if(propSys["opt_logo4"].Length>0)
				extFields.Add("LOGO4",@"[IMG@"+logo_dir+@"\"+propSys["opt_logo4"]+@"]");
			else
				extFields.Add("LOGO4",string.Empty);
			return extFields;
		}
		//----------------------------------------------------
		private string getPrintDoc(string fmtname, bool bLine)
		{
			DataTable tabFmt=TextPrint.getTableFmt(fmtname);
			int nCopy=1;
			int  wrapLen = 0;
			string[] cpName = null;
			// Scans the format rows for control entries. "copy" sets the number of copies, and
			// values of zero or below keep 1. "wrap" sets the wrap width. "name" gives
			// '|'-separated names for the copies. A later row of the same kind overrides an
			// earlier one.
			foreach(DataRow row in tabFmt.Rows)
			{
				string fmtType = (string)row["fmt_name"];
				if(fmtType.Equals("copy"))
				{					
					int n=MyConvert.toInt32((string)row["fmt_cont"]);
					if(n>0)
					{
						nCopy=n;
					}
				}
				else if(fmtType.Equals("wrap"))
				{
					wrapLen = MyConvert.toInt32((string)row["fmt_cont"]);
				}
				else if(fmtType.Equals("name"))
				{
					string str = (string)row["fmt_cont"];
					cpName = str.Split('|');
				}
			}

			Dictionary<string,string> extFields = initExtFlds();
			// CPNAME starts out empty and is swapped per copy with Remove followed by Add, because
			// Dictionary.Add throws on an existing key.
			extFields.Add("CPNAME", string.Empty);

			StringBuilder sb=new StringBuilder();
			StringWriter sw=new StringWriter(sb);
			TextPrint prt=new TextPrint(sw);
			try
			{
				// The master row is the current order. The item grid is refreshed before its whole
				// bound table is printed as the body.
				DataRow masterRow = ((DataRowView)BindingSrcs[base.MainTable].Current).Row;
				_childGrids["outo_item"].refreshData();
				DataTable detailTab=(DataTable)BindingSrcs["outo_item"].DataSource;				
				for(int i=1;i<=nCopy;i++)
				{
					extFields.Remove("CPNAME");
					// Copy i takes name i-1 when it exists. For example, copy=3 with names "A|B"
					// labels copies 1 and 2, and copy 3 gets an empty CPNAME.
					if(cpName!=null && cpName.Length>i-1)
					{
						extFields.Add("CPNAME", cpName[i - 1]);
					}
					else
					{
						extFields.Add("CPNAME", string.Empty);
					}
					// In line mode each item gets its own head/body/tail page, with a page break
					// between items but none after the last. Three items give three pages per
					// copy. Otherwise one head, every body and one tail are printed together.
					if(bLine)
					{
						int row = 0;
						int cnt = detailTab.Rows.Count;
						foreach(DataRow drow in detailTab.Rows)
						{
							prt.PrintFmt(tabFmt,"head",masterRow,extFields);//打印表头
							prt.PrintFmt(tabFmt,"body",drow,extFields);//打印表体
							prt.PrintFmt(tabFmt,"tail",masterRow,extFields);//打印表尾
							row ++;
							if (row < cnt)
							{
								prt.nextPage();
							}
						}
					}
					else
					{
						prt.PrintFmt(tabFmt,"head",masterRow,extFields);//打印表头
						foreach(DataRow drow in detailTab.Rows)
						{
							prt.PrintFmt(tabFmt,"body",drow,extFields);//打印表体
						}
						prt.PrintFmt(tabFmt,"tail",masterRow,extFields);//打印表尾
					}

					// Copies are separated by page breaks, with no break after the last copy.
					if(i<nCopy)
						prt.nextPage();
				}
			}
			finally
			{
				prt.Close();
			}
			string retstr = sb.ToString();
			// Wrapping is applied to the finished text only when the format sets a wrap width
			// above zero.
			if(wrapLen > 0)
			{
				return TxtUtils.WrapText(retstr, wrapLen);
			}
			return retstr;
		}
		//--------------------------------------------------------
		public override void procPrint()
		{
			TrBindingSrc bindSrc=BindingSrcs[base.MainTable];
			// Printing requires a current row whose status, compared as an int, is at least PROV.
			// A CurrentFun value not listed below throws.
			if(bindSrc.Current==null)
				throw new Exp("请选择要打印的记录");
			DataRowView rowView=(DataRowView)bindSrc.Current;
			if((int)rowView["status"]<(int)SEL_out_order_status.PROV)
				throw new Exp("单据在[审核｜关闭]状态，不能打印");
			switch(CurrentFun)
			{
				case "print":
					doPrint();
					break;
				case "preview":
					doPreview();
					break;
				case "preview2":
					doPreview2();
					break;
				case "listprint":
					doListPrint();
					break;
				case "listpreview":
					doListPreview();
					break;
				case "print1":
					doPrint1();
					break;
				default:
					throw new Exp(string.Format("未知功能[{0}]",CurrentFun));
			}
		}
		//--------------------------------------------------------
		private void doListPrint()
		{
			ClientConfig cfg=ClientConfig.DEFAULT;       
			// List printing needs print.enable_out set to "true" and a configured printer type. An
			// empty type opens printer setup and returns without printing.
			string enPrt=cfg.getConfig("print.enable_out");
			if(!enPrt.Equals("true"))
				throw new Exp("单据打印未设置为启用");
			string prtType=ClientConfig.DEFAULT.getPrtType();
			if(prtType.Length==0)
			{
				FormPrtSetup.WarnAndOpen();
				return;
			}
			string doc=getListPrtDoc("dlv_list.fmt");
			PrintThread.DEFAULT.Print(PrintThread.TYPE_FORM,doc);
		}
		//--------------------------------------------------------
		private void doListPreview()
		{
			string s=ClientConfig.DEFAULT.getPrtType();			
			// A "char" printer type shows the text in a preview form. A "graph" type feeds the
			// text to GraphPrint inside a PrintPreviewDialog at zoom 1. Any other type opens
			// printer setup.
			switch(s)
			{
				case "char":
				{
					string doc=getListPrtDoc("dlv_list.fmt");
					FormPrtPreview form=new FormPrtPreview();
					form.Init(doc);
					form.ShowDialog();
					form.Dispose();
				}
					break;
				case "graph":
				{
					string doc=getListPrtDoc("dlv_list.fmt");				
					GraphPrint graphPrt=ClientConfig.DEFAULT.getGraphPrt();
					graphPrt.setPrtText(doc);
					PrintPreviewDialog pdlg=new PrintPreviewDialog();
					pdlg.PrintPreviewControl.Zoom = 1;
					pdlg.Document=graphPrt;
					pdlg.ShowDialog();
					pdlg.Dispose();
				}
					break;
				default:	
					FormPrtSetup.WarnAndOpen();
					break;
			}
		}
		//--------------------------------------------------------
		private void doPreview()
		{
			string s=ClientConfig.DEFAULT.getPrtType();
			// Uses the first printer's settings: out_order.fmt, the print.line_out layout and
			// getPrtType.
			bool bLine=ClientConfig.DEFAULT.getConfig("print.line_out").Equals("true");
			switch(s)
			{
				case "char":
				{
					string doc=getPrintDoc("out_order.fmt",bLine);
					FormPrtPreview form=new FormPrtPreview();
					form.Init(doc);
					form.ShowDialog();
					form.Dispose();
				}
					break;
				case "graph":
				{
					string doc=getPrintDoc("out_order.fmt",bLine);				
					GraphPrint graphPrt=ClientConfig.DEFAULT.getGraphPrt();
					graphPrt.setPrtText(doc);
					PrintPreviewDialog pdlg=new PrintPreviewDialog();
					pdlg.PrintPreviewControl.Zoom = 1;
					pdlg.Document=graphPrt;
					pdlg.ShowDialog();
					pdlg.Dispose();
				}
					break;
				default:	
					FormPrtSetup.WarnAndOpen();
					break;
			}
		}
		//--------------------------------------------------------
		private void doPreview2()
		{
			// Uses the second printer's settings: getPrtType2, print2.line_out, out_order2.fmt and
			// getGraphPrt2. No zoom is set here.
			string s=ClientConfig.DEFAULT.getPrtType2();
			bool bLine=ClientConfig.DEFAULT.getConfig("print2.line_out").Equals("true");
			switch(s)
			{
				case "char":
				{
					string doc=getPrintDoc("out_order2.fmt",bLine);
					FormPrtPreview form=new FormPrtPreview();
					form.Init(doc);
					form.ShowDialog();
					form.Dispose();
				}
					break;
				case "graph":
				{
					string doc=getPrintDoc("out_order2.fmt",bLine);				
					GraphPrint graphPrt=ClientConfig.DEFAULT.getGraphPrt2();
					graphPrt.setPrtText(doc);
					PrintPreviewDialog pdlg=new PrintPreviewDialog();
					pdlg.Document=graphPrt;
					pdlg.ShowDialog();
					pdlg.Dispose();
				}
					break;
				default:	
					FormPrtSetup.WarnAndOpen();
					break;
			}
		}  
		//--------------------------------------------------------
		private void doPrint()
		{
			// There are two independent outputs: print.* sends out_order.fmt as TYPE_FORM, and
			// print2.* sends out_order2.fmt as TYPE_KITCH. Either one being enabled is enough.
			ClientConfig cfg=ClientConfig.DEFAULT;       
			string enPrt1=cfg.getConfig("print.enable_out");            //设定是否启用打印
			string enPrt2=cfg.getConfig("print2.enable_out");

			if(!enPrt1.Equals("true") && !enPrt2.Equals("true"))
				throw new Exp("打印未设置为启用");

			if(enPrt1.Equals("true"))
			{
				string prtType=ClientConfig.DEFAULT.getPrtType();
				// When the first printer is enabled but has no type, the method returns here, so
				// the second printer is not reached either.
				if(prtType.Length==0)
				{
					FormPrtSetup.WarnAndOpen();
					return;
				}
				bool bLine=ClientConfig.DEFAULT.getConfig("print.line_out").Equals("true");
				string doc=getPrintDoc("out_order.fmt",bLine);
				PrintThread.DEFAULT.Print(PrintThread.TYPE_FORM,doc);
			}

			if(enPrt2.Equals("true"))
			{
				string prtType=ClientConfig.DEFAULT.getPrtType2();
				if(prtType.Length==0)
				{
					FormPrtSetup.WarnAndOpen();
					return;
				}
				bool bLine=ClientConfig.DEFAULT.getConfig("print2.line_out").Equals("true");
				string doc=getPrintDoc("out_order2.fmt",bLine);
				PrintThread.DEFAULT.Print(PrintThread.TYPE_KITCH,doc);
			}
		}
		//--------------------------------------------------------
		public void doPrint1()
		{			
			// Prints to the printer the user picks, using the first printer's format and line
			// setting. Closing the dialog without OK prints nothing.
			FormPrtSel dlg=new FormPrtSel();
			DialogResult ret=dlg.ShowDialog();
			if(ret==DialogResult.OK)
			{
				string prt_name=dlg.SelectedPrinter;
				bool bLine=ClientConfig.DEFAULT.getConfig("print.line_out").Equals("true");
				string doc=getPrintDoc("out_order.fmt",bLine);
				PrintThread.DEFAULT.Print(prt_name,doc);
			}
		}
		//--------------------------------------------------------
		public override void procCustom()
		{
			// CurrentFun values other than these three do nothing.
			switch(CurrentFun)
			{
				case "prtsetup":
					ClientConfig.DEFAULT.PrtSetup("out_order");
					break;
				case "prtsetup2":
					ClientConfig.DEFAULT.PrtSetup("out_order2");
					break;
				case "listsetup":
					FormLstPrtFormat.PrtSetup("dlv_list");
					break;
			}
		}
		//----------------------------------------------------
		public void procOpenByCust(int cust_id,DateTime date)
		{
			// Sends query_by_phone with the customer id and date. Each returned table whose name
			// exists locally replaces that table's contents, and AcceptChanges leaves the loaded
			// rows Unchanged. Returned tables with no local match, and local tables missing from
			// the reply, are left alone.
			TrPackage reqPkg=new TrPackage(base.TranCode,"query_by_phone");
			reqPkg.addObject("cust_id",cust_id);
			reqPkg.addObject("date",date);
			TrPackage rtPkg=ClientCtx.DEFAULT.CliComm.callTran(reqPkg);
			foreach(DataTable tab in rtPkg.TranDataSet.Tables)
			{
				if(_dsCnt.Tables.Contains(tab.TableName))
				{
					DataTable c_tab=_dsCnt.Tables[tab.TableName];
					c_tab.BeginLoadData();
					c_tab.Clear();
					c_tab.Merge(tab);
					c_tab.AcceptChanges();
					c_tab.EndLoadData();
				}
			}
		}
	}//--------------------------------------------------------
    /// <summary>
    /// With _bProv false, the cell paints normally and the default constructor sets the value "删除".
    /// With _bProv true, only the painted text changes: rows added since the last AcceptChanges
    /// show "删除", and all other rows show "退菜".
    /// </summary>
    class BtnDelCell : DataGridViewButtonCell
    {
		//-----------------------------------------------------
		bool _bProv;
		//-----------------------------------------------------
        public BtnDelCell()
        {
			_bProv = false;
            this.Value = "删除";
        }
		//-----------------------------------------------------
		public BtnDelCell(bool bProv)
		{
			_bProv = bProv;
		}
		//-----------------------------------------------------
		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			if(!_bProv)
			{
				base.Paint(graphics, clipBounds, cellBounds, rowIndex,elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
				return;
			}

			formattedValue = "退菜";
			// Assumes the grid's DataSource is a TrBindingSrc that can be indexed by rowIndex. Any
			// other source throws InvalidCastException.
			DataRowView rowView = (DataRowView)((TrBindingSrc)DataGridView.DataSource)[rowIndex];  //获取当前行
			DataRow row = rowView.Row;
			if(row.RowState == DataRowState.Added)
			{
				formattedValue = "删除";
			}
			base.Paint(graphics, clipBounds, cellBounds, rowIndex,elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
		}
		//-----------------------------------------------------
		public override object Clone()
		{
			// base.Clone does not know about _bProv, so it is copied here. The grid clones cells
			// from its template, and without this copy those clones would paint with _bProv false.
			BtnDelCell cell = (BtnDelCell)base.Clone();
			cell._bProv = _bProv;
			return cell;
		}
	}
}
