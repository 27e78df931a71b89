/*
 * Builds a list screen from the transaction's content and format data sets and routes each
 * tool-bar function to a proc* method by its type. Init must run before ShowForm: Init finds the
 * main table in tbinfo and wraps every content table in a TrBindingSrc keyed by table name, and
 * ShowForm builds the main grid and tool bar on those sources. ProcCommand stores the function
 * code in CurrentFun, and each server call here sends it with TranCode. Query, save and proc copy
 * the server's rows into the bound content tables, so the grids follow them through their sources.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Taldaria.Comm;
using Taldaria.CustControls;
using Taldaria.Misc;

namespace Taldaria.Client
{
    /// <summary>
    /// A list screen: the tool bar of the transaction's functions over the grid of its main
    /// table. The function's type decides which proc* method handles it.
    /// </summary>
    public class TrForm2 : TrForm0
    {
        protected TrToolBar _toolFuns;

        public TrToolBar ToolFuns
        {
            get { return _toolFuns; }
        }

        public string CurrentFun { get; set; }

        public string MainTable { get; private set; }

        public Dictionary<string, TrBindingSrc> BindingSrcs { get; } = new Dictionary<string, TrBindingSrc>();

        public TrGrid MainGrid { get; private set; }

        public override void Init(DataSet cnt, DataSet fmt)
        {
            base.Init(cnt, fmt);
            // If several tbinfo rows are marked main, the last one wins; if none is, MainTable
            // stays null and indexing BindingSrcs with it in ShowForm throws.
            foreach (DataRow row in fmt.Tables["tbinfo"].Rows)
            {
                if ("main".Equals(row["tbl_type"]))
                {
                    MainTable = (string)row["table"];
                }
            }
            foreach (DataTable tb in cnt.Tables)
            {
                // Sources are keyed by content table name; procQuery, procSave and the child grids
                // look them up by the same name.
                BindingSrcs[tb.TableName] = new TrBindingSrc(tb, "");
            }
        }

        public override void ShowForm()
        {
            MainGrid = new TrGrid();
            MainGrid.Init(BindingSrcs[MainTable], _dsFmt);
            // The content goes in before the tool bar, so the bar, docked Top, takes its strip
            // first and the Fill content takes the rest.
            Controls.Add(crtContent(MainGrid.InnerGrid));
            _toolFuns = new TrToolBar();
            _toolFuns.Init(this, _dsFmt.Tables["funs"]);
            _toolFuns.Dock = DockStyle.Top;
            Controls.Add(_toolFuns);
        }

        /// <summary>
        /// What fills the screen below the tool bar; a screen with child tables adds them.
        /// </summary>
        protected virtual Control crtContent(Control mainGrid)
        {
            return mainGrid;
        }

        public override void ProcCommand(TrCommand cmd)
        {
            try
            {
                CurrentFun = cmd.FunCode;
                // A type that is not listed does nothing; query and refresh share procQuery.
                switch (cmd.FunType)
                {
                case "query":
                case "refresh":
                    procQuery();
                    break;
                case "insert":
                    procInsert();
                    break;
                case "update":
                    procUpdate();
                    break;
                case "delete":
                    procDelete();
                    break;
                case "save":
                    procSave();
                    break;
                case "proc":
                    procProc();
                    break;
                case "print":
                    procPrint();
                    break;
                case "custom":
                    procCustom();
                    break;
                case "normal":
                    procNormal();
                    break;
                }
            }
            catch (Exception e)
            {
                // The message of any exception from a proc* method or its server call is shown,
                // and nothing already changed before the throw is rolled back.
                MessageBox.Show(e.Message, "提示");
            }
        }

        public virtual void procQuery()
        {
            // The reply may hold several tables; only those with a content table of the same name
            // are loaded, and the rest are dropped.
            TrPackage r = ClientCtx.DEFAULT.CliComm.callTran(new TrPackage(TranCode, CurrentFun));
            foreach (DataTable tb in r.TranDataSet.Tables)
            {
                if (_dsCnt.Tables.Contains(tb.TableName))
                {
                    // The grid is told once, after the load, not for every row.
                    TrBindingSrc src = BindingSrcs[tb.TableName];
                    src.RaiseListChangedEvents = false;
                    DataTable cnt = _dsCnt.Tables[tb.TableName];
                    cnt.BeginLoadData();
                    // Clear followed by Merge replaces the rows instead of adding to them, and
                    // AcceptChanges marks them Unchanged, so a later save sends only the user's
                    // edits.
                    cnt.Clear();
                    cnt.Merge(tb);
                    cnt.AcceptChanges();
                    cnt.EndLoadData();
                    src.RaiseListChangedEvents = true;
                    // Passing false signals that the values changed but the schema did not.
                    src.ResetBindings(false);
                }
            }
        }

        /// <summary>
        /// A new row with typed defaults, edited in the grid until 保存.
        /// </summary>
        public virtual void procInsert()
        {
            TrBindingSrc src = BindingSrcs[MainTable];
            // The source is made editable before AddNew; EndEdit commits the new row at once, so
            // it is in state Added and procSave sends it even if nothing is typed.
            src.ReadOnly = false;
            src.AddNew();
            src.EndEdit();
        }

        public virtual void procUpdate()
        {
            // This only unlocks the main source; the edits stay in the table until procSave sends
            // them.
            Exp.assertNotNull(BindingSrcs[MainTable].Current, "请选择要修改的记录");
            BindingSrcs[MainTable].ReadOnly = false;
        }

        public virtual void procDelete()
        {
            DataGridViewRow[] rows = CtrlUtils.MyGetSelRows(MainGrid.InnerGrid);
            Exp.assertTrue(rows.Length > 0, "请选择一行或多行");
            if (MessageBox.Show("确定删除选中的记录吗？", "确认", MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return;
            }
            DataTable tb = _dsCnt.Tables[MainTable];
            // tbDel has the main table's schema and no rows; a row added only locally was never on
            // the server, so it is not sent but is still removed below.
            DataTable tbDel = tb.Clone();
            List<DataRow> saved = new List<DataRow>();
            // The rows are collected first and deleted afterwards, because deleting them changes
            // the grid rows being walked.
            foreach (DataGridViewRow row in rows)
            {
                DataRow dr = ((DataRowView)row.DataBoundItem).Row;
                if (dr.RowState != DataRowState.Added)
                {
                    tbDel.ImportRow(dr);
                }
                saved.Add(dr);
            }
            // If every selected row is new, no call is made; the server call comes before any
            // local delete, so if it throws, the rows stay.
            if (tbDel.Rows.Count > 0)
            {
                TrPackage pk = new TrPackage(TranCode, CurrentFun);
                pk.TranDataSet.Tables.Add(tbDel);
                ClientCtx.DEFAULT.CliComm.callTran(pk);
            }
            foreach (DataRow dr in saved)
            {
                // Delete detaches an Added row outright; any other row becomes Deleted, and
                // AcceptChanges removes it, so procSave's GetChanges never sees it.
                dr.Delete();
                if (dr.RowState != DataRowState.Detached)
                {
                    dr.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Sends the added and changed rows; the rows that come back, with their new keys, are
        /// copied into them in the order they were sent.
        /// </summary>
        public virtual void procSave()
        {
            TrBindingSrc src = BindingSrcs[MainTable];
            if (MainGrid != null)
            {
                // The grid's pending cell edit is committed before the source's edit, so a value
                // still in the editor reaches the row before GetChanges.
                MainGrid.InnerGrid.EndEdit();
            }
            src.EndEdit();
            DataTable tb = _dsCnt.Tables[MainTable];
            // Deleted rows are left out because procDelete has already sent and accepted them.
            DataTable changes = tb.GetChanges(DataRowState.Added | DataRowState.Modified);
            if (changes != null)
            {
                TrPackage pk = new TrPackage(TranCode, CurrentFun);
                pk.TranDataSet.Tables.Add(changes);
                // The reply's main-table rows must match the sent rows one for one and in order:
                // with rows A Unchanged, B Added and C Modified, rt.Rows[0] goes into B and
                // rt.Rows[1] into C.
                DataTable rt = ClientCtx.DEFAULT.CliComm.callTran(pk).TranDataSet.Tables[MainTable];
                int i = 0;
                // GetChanges keeps table order, so walking tb.Rows and taking only Added or
                // Modified rows meets them in the order they were sent; a shorter reply throws
                // here, before AcceptChanges.
                foreach (DataRow row in tb.Rows)
                {
                    if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                    {
                        DataFuns.USDataRowCopy(rt.Rows[i++], row);
                    }
                }
                // After the copy, the server's values become the rows' new original values.
                tb.AcceptChanges();
            }
            // This is reached even when nothing changed; an exception before it leaves the source
            // editable.
            src.ReadOnly = true;
        }

        public virtual void procProc()
        {
            commitProc();
        }

        public virtual void procPrint()
        {
        }

        public virtual void procCustom()
        {
        }

        public virtual void procNormal()
        {
        }

        public void commitProc()
        {
            commitProcEx(null);
        }

        /// <summary>
        /// The selected rows of the main grid go to the server under (TranCode, CurrentFun)
        /// with the given objects; the rows that come back are copied into them.
        /// </summary>
        public void commitProcEx(Dictionary<string, object> objs)
        {
            DataGridViewRow[] rows = CtrlUtils.MyGetSelRows(MainGrid.InnerGrid);
            Exp.assertTrue(rows.Length > 0, "请选择一行或多行");
            // Clone gives the main table's schema without rows, and ImportRow copies each selected
            // row together with its state.
            DataTable tbSel = _dsCnt.Tables[MainTable].Clone();
            foreach (DataGridViewRow row in rows)
            {
                tbSel.ImportRow(((DataRowView)row.DataBoundItem).Row);
            }
            TrPackage pk = new TrPackage(TranCode, CurrentFun);
            pk.TranDataSet.Tables.Add(tbSel);
            if (objs != null)
            {
                foreach (KeyValuePair<string, object> o in objs)
                {
                    pk.addObject(o.Key, o.Value);
                }
            }
            // A missing reply table or a short reply is tolerated: rows pair by selection order
            // and stop at the shorter count, so with three selected and two returned, only the
            // first two are updated.
            DataTable rt = ClientCtx.DEFAULT.CliComm.callTran(pk).TranDataSet.Tables[MainTable];
            for (int i = 0; rt != null && i < rows.Length && i < rt.Rows.Count; i++)
            {
                DataRow dr = ((DataRowView)rows[i].DataBoundItem).Row;
                DataFuns.USDataRowCopy(rt.Rows[i], dr);
                // Accepting each updated row keeps the server's values from counting as a pending
                // edit in a later procSave.
                dr.AcceptChanges();
            }
        }

        public static DataView crtSeleView(DataSet ds, string selName)
        {
            // The view has no filter or sort, so it shows every row of the named table.
            return new DataView(ds.Tables[selName]);
        }

        /// <summary>
        /// The captions of the shown fields, in order.
        /// </summary>
        public string[] getFieldsTxt(DataTable tb, string visible)
        {
            // visible is a comma list such as "code,name", and spaces are not trimmed; a field
            // with no fldinfo row keeps its own name, so if only code is described, the result is
            // its caption and "name".
            string[] fields = visible.Split(',');
            string[] txt = new string[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                DataRow info = TrGrid.getFldInfo(_dsFmt, tb.TableName, fields[i]);
                txt[i] = info == null ? fields[i] : info["caption"].ToString();
            }
            return txt;
        }
    }
}
