/*
 * Exercises the sales statistics and cash account screens against the shared server. Orders are
 * placed through OrderTests.serverOrder and shifted in time with moveOrder, then summed through
 * the statistics call or the screen's query button. Cash tests move money through the screen's
 * dialogs or direct cash_acc calls built by cash, and a last test exports the customer grid to
 * both Excel formats and reads the files back with NPOI.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.SS.UserModel;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.Waimai.Client;
using Xunit;

namespace Client.Tests
{
    [Collection("server")]
    public class StatCashTests
    {
        /// <summary>
        /// Every helper and test here calls through this one connection.
        /// </summary>
        private static readonly CliComm comm = ClientCtx.DEFAULT.CliComm;

        public StatCashTests(ServerFixture fx)
        {
        }

        /// <summary>
        /// An order moved to another time (and status) through the screen's plain save.
        /// </summary>
        private static void moveOrder(DataRow order, DateTime time, int status)
        {
            // Accepting first makes GetChanges return only this row, as a modification of the two
            // edited columns, so the save updates the order instead of sending it again as new.
            order.Table.AcceptChanges();
            order["order_time"] = time;
            order["status"] = status;
            TrPackage pk = new TrPackage("out_order", "save");
            pk.TranDataSet.Tables.Add(order.Table.GetChanges());
            comm.callTran(pk);
        }

        private static DataTable stat(string dencity, DateTime begin, DateTime end, string table)
        {
            TrPackage pk = new TrPackage("statistics", "stat");
            pk.addObject("type", "销售统计");
            pk.addObject("dencity", dencity);
            pk.addObject("begin", begin);
            pk.addObject("end", end);
            return comm.callTran(pk).TranDataSet.Tables[table];
        }

        [Fact]
        public void QueryFillsTheStatisticsScreen()
        {
            OrderTests.serverOrder("13900000031", "Stat", "f1", 2m);
            TrForm0 form = (TrForm0)new FormMain().OpenTran("statistics");
            Dialogs.Call(form, "_pnlUp_BtnClick", form, EventArgs.Empty);
            // Today's row is looked up by its MM-dd name; the amount is only a lower bound because
            // other tests may add orders today on the same server.
            DataRow today = form.DsCnt.Tables["stat_amt"].Select("name = '" + DateTime.Now.ToString("MM-dd") + "'")[0];
            Assert.True((decimal)today["amt_sum"] >= 25m);
            Assert.NotEmpty(form.DsCnt.Tables["stat_food"].Select("name = 'Fish'"));
        }

        [Fact]
        public void SumsGroupByDayAndMonthWithinTheRangeWithoutVoidOrders()
        {
            // The status-4 order on the first day is left out of the sums: that day's row is 25,
            // the first order's two Fish at 12.5, and the month row is 29, adding the single Soup
            // at 4.
            moveOrder(OrderTests.serverOrder("13900000032", "S1", "f1", 2m), new DateTime(2001, 1, 10, 9, 0, 0), 0);
            moveOrder(OrderTests.serverOrder("13900000032", "S1", "s1", 1m), new DateTime(2001, 1, 20, 9, 0, 0), 3);
            moveOrder(OrderTests.serverOrder("13900000032", "S1", "s1", 3m), new DateTime(2001, 2, 5, 9, 0, 0), 1);
            moveOrder(OrderTests.serverOrder("13900000032", "S1", "f1", 9m), new DateTime(2001, 1, 10, 9, 0, 0), 4);

            DataTable days = stat("日", new DateTime(2001, 1, 1), new DateTime(2001, 2, 28), "stat_amt");
            Assert.Equal(new[] { "01-10", "01-20", "02-05" }, days.Rows.Cast<DataRow>().Select(r => (string)r["name"]).ToArray());
            Assert.Equal(25m, days.Rows[0]["amt_sum"]);
            DataTable months = stat("月", new DateTime(2001, 1, 1), new DateTime(2001, 2, 28), "stat_amt");
            Assert.Equal("2001-01", months.Rows[0]["name"]);
            Assert.Equal(2m, months.Rows[0]["qty_sum"]);
            Assert.Equal(29m, months.Rows[0]["amt_sum"]);
            // Narrowing the range to the second half of the first month keeps only the one day
            // inside it.
            DataTable part = stat("日", new DateTime(2001, 1, 15), new DateTime(2001, 1, 31), "stat_amt");
            Assert.Equal("01-20", Assert.Single(part.Rows.Cast<DataRow>())["name"]);
        }

        [Fact]
        public void ReceiveAndPayThroughTheCashScreen()
        {
            TrForm3 form = (TrForm3)new FormMain().OpenTran("cash_acc");
            form.CurrentFun = "query";
            form.procQuery();
            // Reading Handle forces the grid to be created so its rows exist before one is
            // selected.
            _ = form.MainGrid.InnerGrid.Handle;
            TrBindingSrc src = form.BindingSrcs["cash_acc"];
            src.Position = src.Find("acc_code", "cash1");
            form.MainGrid.InnerGrid.Rows[src.Position].Selected = true;
            decimal before = (decimal)((DataRowView)src.Current)["balance"];
            foreach (KeyValuePair<string, string> step in new Dictionary<string, string> { { "receive", "100" }, { "pay", "30" } })
            {
                // OnNext hooks the next FormRecvPay that opens, types the amount and presses OK;
                // receiving 100 then paying 30 should leave the balance 70 higher.
                Dialogs.OnNext<FormRecvPay>(dlg =>
                {
                    Priv.Get<TextBox>(dlg, "_txtAmt").Text = step.Value;
                    Dialogs.Call(dlg, "btnOk_Click", dlg, EventArgs.Empty);
                });
                form.CurrentFun = step.Key;
                form.procProc();
            }
            Assert.Equal(before + 70m, ((DataRowView)src.Current)["balance"]);
        }

        private static TrPackage cash(string fun, string acc, string name, object value)
        {
            TrPackage pk = new TrPackage("cash_acc", fun);
            // The account row is copied from a fresh query into an empty clone, so the package
            // carries just that one row with current values; Rows.Find relies on the queried table
            // having a primary key.
            DataTable tb = comm.callTran(new TrPackage("cash_acc", "query")).TranDataSet.Tables["cash_acc"];
            DataTable sel = tb.Clone();
            sel.ImportRow(tb.Rows.Find(acc));
            pk.TranDataSet.Tables.Add(sel);
            // A remark is always sent; the extra named value is added only when a name is given,
            // as hand_over needs none.
            pk.addObject("remark", "");
            if (name != null)
            {
                pk.addObject(name, value);
            }
            return pk;
        }

        [Fact]
        public void CashRules()
        {
            // Take-over before any hand-over fails, with the server's message checked by its text.
            Exp e = Assert.Throws<Exp>(() => comm.callTran(cash("take_over", "cash1", "default", true)));
            Assert.Contains("未交出", e.Message);
            DataRow paid = comm.callTran(cash("pay", "cash1", "amt", 1m)).TranDataSet.Tables["cash_acc"].Rows[0];
            DataRow got = comm.callTran(cash("receive", "cash1", "amt", 1m)).TranDataSet.Tables["cash_acc"].Rows[0];
            // Paying 1 then receiving 1 leaves the balance 1 above the post-payment value.
            Assert.Equal((decimal)paid["balance"] + 1m, got["balance"]);
            comm.callTran(cash("hand_over", "cash1", null, null));
            // After the hand-over, taking over with default true makes the logged-in admin both
            // holder and default user.
            DataRow taken = comm.callTran(cash("take_over", "cash1", "default", true)).TranDataSet.Tables["cash_acc"].Rows[0];
            Assert.Equal("admin", taken["holder"]);
            Assert.Equal("admin", taken["def_user"]);
        }

        [Fact]
        public void ExportWritesCaptionsAndRows()
        {
            TrForm2 form = (TrForm2)new FormMain().OpenTran("customer");
            form.CurrentFun = "query";
            form.procQuery();
            DataTable tb = form.DsCnt.Tables["customer"];
            string visible = (string)form.DsFmt.Tables["tbinfo"].Select("table = 'customer'")[0]["visible"];
            // Both extensions go through the same dialog, so each file format is written and
            // parsed in turn.
            foreach (string ext in new[] { ".xls", ".xlsx" })
            {
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
                FormExpExcel f = new FormExpExcel();
                f.Init(tb, form.getFieldsTxt(tb, visible), file);
                Dialogs.Answer(DialogResult.OK);
                f.ShowDialog();
                using (FileStream fs = File.OpenRead(file))
                {
                    ISheet sheet = WorkbookFactory.Create(fs).GetSheetAt(0);
                    Assert.Equal("客户名称", sheet.GetRow(0).GetCell(1).StringCellValue);
                    // LastRowNum is zero-based; with captions in row 0, it equals the data row
                    // count.
                    Assert.Equal(tb.Rows.Count, sheet.LastRowNum);
                }
                File.Delete(file);
            }
        }
    }
}
