/*
 * xUnit tests that open the inbound and outbound inventory bill forms (inv_inbill, inv_outbill)
 * and drive them as a user would: add, close, edit and cancel bills. Each bill dialog is filled by
 * a callback passed to Dialogs.OnNext before the form call that opens it. Private fields and
 * handlers are reached with Priv.Get and Dialogs.Call. Results are checked on the form's own rows
 * and, where it matters, by sending the same transaction straight to the server through comm.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.Waimai.Client;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// Tests in the "server" collection run one after another and share one ServerFixture.
    /// </summary>
    [Collection("server")]
    public class BillTests
    {
        /// <summary>
        /// A static connection, used to call transactions directly and bypass the forms.
        /// </summary>
        private static readonly CliComm comm = ClientCtx.DEFAULT.CliComm;

        /// <summary>
        /// xUnit injects the fixture through the collection. The constructor does not use it.
        /// </summary>
        public BillTests(ServerFixture fx)
        {
        }

        private static TrForm3 open(string tran)
        {
            TrForm3 form = (TrForm3)new FormMain().OpenTran(tran);
            // The list binds its rows once it has a window, as it has on screen.
            _ = form.MainGrid.InnerGrid.Handle;
            return form;
        }

        /// <summary>
        /// In the bill dialog: add the dishes with the add button, delete one line, remark, save.
        /// </summary>
        private static void fill(Form dlg, int deleteRow, params string[] codes)
        {
            TrBindingSrc menu = Priv.Get<TrBindingSrc>(dlg, "_srcMenu");
            int add = Priv.Get<TrGrid>(dlg, "_gridMenu").InnerGrid.Columns["btncol"].Index;
            foreach (string code in codes)
            {
                menu.Position = menu.Find("item_code", code);
                // The event args give the add button's column and the menu row just positioned, so
                // the handler acts as if that row's button was clicked.
                Dialogs.Call(dlg, "procCellAdd", dlg, new DataGridViewCellEventArgs(add, menu.Position));
            }
            int del = Priv.Get<TrGrid>(dlg, "_gridDetail").InnerGrid.Columns["btncol"].Index;
            Dialogs.Call(dlg, "procCellDel", dlg, new DataGridViewCellEventArgs(del, deleteRow));
            // GetProperty without binding flags finds only public properties, so StrRemark must be
            // public on the dialog's runtime type, or this throws a NullReferenceException.
            dlg.GetType().GetProperty("StrRemark").SetValue(dlg, "r1");
            Dialogs.Call(dlg, "procOk", dlg, EventArgs.Empty);
        }

        private static DataRow newBill(TrForm3 form)
        {
            Dialogs.OnNext<Form>(dlg => fill(dlg, 1, "f1", "s1", "f1"));
            form.procInsert();
            // After the dialog saves, the current row of the main binding source is taken as the
            // new bill.
            return ((DataRowView)form.BindingSrcs[form.MainTable].Current).Row;
        }

        [Theory]
        [InlineData("inv_inbill", "inv_inline")]
        [InlineData("inv_outbill", "inv_outline")]
        public void NewBillIsSavedWithItsLines(string tran, string lines)
        {
            TrForm3 form = open(tran);
            DataRow bill = newBill(form);
            Assert.True((int)bill["bill_id"] > 0);
            Assert.Equal("r1", bill["remark"]);
            // Of the three dishes added, one line is deleted, so two lines with a total quantity
            // of 2 are expected.
            Assert.Equal(2m, bill["qty"]);
            TrPackage pk = new TrPackage(tran, "query_child");
            // Clone and ImportRow send a one-row table with the head's schema and values, so the
            // server can find the bill's lines.
            DataTable head = bill.Table.Clone();
            head.ImportRow(bill);
            pk.TranDataSet.Tables.Add(head);
            DataTable saved = comm.callTran(pk).TranDataSet.Tables[lines];
            Assert.Equal(2, saved.Rows.Count);
            Assert.Equal("Fish", saved.Rows[1]["food_code.text"]);
        }

        [Theory]
        [InlineData("inv_inbill")]
        [InlineData("inv_outbill")]
        public void ClosedBillCannotBeEditedOrClosedAgain(string tran)
        {
            TrForm3 form = open(tran);
            DataRow bill = newBill(form);
            form.MainGrid.InnerGrid.Rows[form.BindingSrcs[form.MainTable].Position].Selected = true;
            form.CurrentFun = "close";
            form.procProc();
            // Closing sets state 2. A second close and any update must then fail.
            Assert.Equal(2, bill["state"]);
            Assert.Throws<Exp>(() => form.procProc());
            form.CurrentFun = "update";
            Assert.Equal("单据不在[初始]状态，不能修改", Assert.Throws<Exp>(() => form.procUpdate()).Message);

            TrPackage pk = new TrPackage(tran, "update");
            DataTable head = bill.Table.Clone();
            head.ImportRow(bill);
            pk.TranDataSet.Tables.Add(head);
            // The lines table is cloned without rows, so the server's refusal is tested apart from
            // the form's own check.
            pk.TranDataSet.Tables.Add(form.DsCnt.Tables[form.MainTable == "inv_inbill" ? "inv_inline" : "inv_outline"].Clone());
            Assert.Equal("单据不在[初始]状态，不能修改", Assert.Throws<Exp>(() => comm.callTran(pk)).Message);
        }

        [Theory]
        [InlineData("inv_inbill")]
        [InlineData("inv_outbill")]
        public void CancelledBillDialogLeavesNoChange(string tran)
        {
            TrForm3 form = open(tran);
            int rows = form.DsCnt.Tables[form.MainTable].Rows.Count;
            Dialogs.OnNext<Form>(dlg => Dialogs.Call(dlg, "procCancel", dlg, EventArgs.Empty));
            form.procInsert();
            Assert.Equal(rows, form.DsCnt.Tables[form.MainTable].Rows.Count);

            // An edit that deletes both lines is refused on save; cancelling it keeps the saved
            // lines and remark.
            DataRow bill = newBill(form);
            Dialogs.OnNext<Form>(dlg =>
            {
                int del = Priv.Get<TrGrid>(dlg, "_gridDetail").InnerGrid.Columns["btncol"].Index;
                Dialogs.Call(dlg, "procCellDel", dlg, new DataGridViewCellEventArgs(del, 0));
                // Row 0 is deleted twice because the remaining line moves up to index 0.
                Dialogs.Call(dlg, "procCellDel", dlg, new DataGridViewCellEventArgs(del, 0));
                dlg.GetType().GetProperty("StrRemark").SetValue(dlg, "r2");
                Timer refusal = Dialogs.Answer(DialogResult.OK);
                Dialogs.Call(dlg, "procOk", dlg, EventArgs.Empty);
                // The timer is stopped once procOk returns, so it does not answer later dialogs.
                refusal.Stop();
                Dialogs.Call(dlg, "procCancel", dlg, EventArgs.Empty);
            });
            form.CurrentFun = "update";
            form.procUpdate();
            Assert.Equal("r1", bill["remark"]);
            // Select() with no arguments skips deleted rows, so this counts only lines that are
            // still live.
            Assert.Equal(2, form.DsCnt.Tables[form.MainTable == "inv_inbill" ? "inv_inline" : "inv_outline"].Select().Length);
        }
    }
}
