/*
 * Exercises take-out orders against the shared server, both through the TrFormOrderOut screen and
 * straight through out_order transactions. On the screen, its OrderOutForm dialog is driven by
 * Dialogs.OnNext, armed before procInsert opens it. serverOrder saves an order with its lines and
 * customer in one insert, step sends one stored order to a status transaction, and keyLookup reads
 * rows back by a key column. The tests check totals, customer reuse, the status order and the
 * messages for refused steps. The asserts imply menu prices of 12.5 for f1 and 4 for s1.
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
    [Collection("server")]
    public class OrderTests
    {
        private static readonly CliComm comm = ClientCtx.DEFAULT.CliComm;

        public OrderTests(ServerFixture fx)
        {
        }

        private static TrPackage keyLookup(string table, string key, string value)
        {
            TrPackage pk = new TrPackage("system", "key_lookup");
            pk.addObject("table", table);
            pk.addObject("key", key);
            pk.addObject("value", value);
            return pk;
        }

        /// <summary>
        /// An order saved straight through out_order/insert, as the dialog sends it.
        /// </summary>
        internal static DataRow serverOrder(string phone, string name, params object[] items)
        {
            TrPackage pk = new TrPackage("out_order", "insert");
            DataTable order = ModelCashe.DEFAULT.newTable("out_order");
            DataRow row = order.NewRow();
            DataFuns.InitDataRow(row);
            row["address.text"] = "1 Main St";
            order.Rows.Add(row);
            DataTable lines = ModelCashe.DEFAULT.newTable("outo_item");
            // items alternate food code and quantity, so ("f1", 2m, "s1", 1.5m) becomes two lines;
            // an odd count throws IndexOutOfRangeException at items[i + 1].
            for (int i = 0; i < items.Length; i += 2)
            {
                DataRow line = lines.NewRow();
                DataFuns.InitDataRow(line);
                line["food_code"] = items[i];
                line["quantity"] = items[i + 1];
                lines.Rows.Add(line);
            }
            DataTable cust = ModelCashe.DEFAULT.newTable("customer");
            DataRow c = cust.NewRow();
            DataFuns.InitDataRow(c);
            c["phone_num"] = phone;
            c["cust_name"] = name;
            cust.Rows.Add(c);
            // Header, lines and customer go in one insert package; the reply's out_order row
            // carries the order_id, totals and cust_id the server assigned.
            pk.TranDataSet.Tables.Add(order);
            pk.TranDataSet.Tables.Add(lines);
            pk.TranDataSet.Tables.Add(cust);
            return comm.callTran(pk).TranDataSet.Tables["out_order"].Rows[0];
        }

        private static TrPackage step(string fun, DataRow order)
        {
            TrPackage pk = new TrPackage("out_order", fun);
            // A one-row clone carries only this order into the status transaction.
            DataTable tb = order.Table.Clone();
            tb.ImportRow(order);
            pk.TranDataSet.Tables.Add(tb);
            return pk;
        }

        private static void selectOnly(TrForm2 form, int orderId)
        {
            DataGridView grid = form.MainGrid.InnerGrid;
            grid.ClearSelection();
            foreach (DataGridViewRow r in grid.Rows)
            {
                // orderId is compared boxed as int, so only an int order_id column matches.
                r.Selected = ((DataRowView)r.DataBoundItem)["order_id"].Equals(orderId);
            }
        }

        [Fact]
        public void NewOrderWithNewCustomerIsSavedThroughTheDialog()
        {
            FormMain main = new FormMain();
            TrFormOrderOut form = (TrFormOrderOut)main.OpenTran("out_order");
            // These actions are armed before procInsert, which shows the dialog modally; they run
            // inside its message loop.
            Dialogs.OnNext<OrderOutForm>(dlg =>
            {
                CustPanel cp = Priv.Get<CustPanel>(dlg, "_custPanel");
                cp.PhoneNum = "13900000001";
                cp.CustName = "Li";
                cp.Address = "2 Oak Rd";
                TrBindingSrc menu = Priv.Get<TrBindingSrc>(dlg, "_srcMenu");
                menu.Position = menu.Find("item_code", "f1");
                // Each addItem adds the menu row at the current position; two f1 and one s1 give
                // the 29 asserted below, 2 × 12.5 + 4.
                Dialogs.Call(dlg, "addItem");
                Dialogs.Call(dlg, "addItem");
                menu.Position = menu.Find("item_code", "s1");
                Dialogs.Call(dlg, "addItem");
                // The button's Tag picks the save mode: ok leaves the order in status 0, and
                // okprov also confirms it to status 1, as the next test shows.
                Dialogs.Call(dlg, "btnSave_Click", new Button { Tag = "ok" }, EventArgs.Empty);
            });
            form.CurrentFun = "insert";
            form.procInsert();

            DataRowView order = (DataRowView)form.BindingSrcs["out_order"].Current;
            Assert.True((int)order["order_id"] > 0);
            Assert.Equal(0, order["status"]);
            Assert.Equal(29m, order["amount"]);
            DataTable cust = comm.callTran(keyLookup("customer", "phone_num", "13900000001")).TranDataSet.Tables[0];
            Assert.Equal(1, cust.Rows.Count);
            Assert.Equal("Li", cust.Rows[0]["cust_name"]);
            TrPackage addr = new TrPackage("out_order", "get_cust_addr");
            addr.addObject("cust_id", cust.Rows[0]["cust_id"]);
            DataTable addrs = comm.callTran(addr).TranDataSet.Tables["cust_addr"];
            Assert.Equal(1, addrs.Rows.Count);
            Assert.Equal("2 Oak Rd", addrs.Rows[0]["addr"]);
        }

        [Fact]
        public void NewOrderSavedAndConfirmedOnAnEmptyListIsConfirmed()
        {
            FormMain main = new FormMain();
            TrFormOrderOut form = (TrFormOrderOut)main.OpenTran("out_order");
            // Reading Handle creates the grid's window so it binds rows, and the list is checked
            // to be empty first.
            _ = form.MainGrid.InnerGrid.Handle;
            Assert.Equal(0, form.MainGrid.InnerGrid.Rows.Count);
            Dialogs.OnNext<OrderOutForm>(dlg =>
            {
                CustPanel cp = Priv.Get<CustPanel>(dlg, "_custPanel");
                cp.PhoneNum = "13900000009";
                TrBindingSrc menu = Priv.Get<TrBindingSrc>(dlg, "_srcMenu");
                menu.Position = menu.Find("item_code", "s1");
                Dialogs.Call(dlg, "addItem");
                Dialogs.Call(dlg, "btnSave_Click", new Button { Tag = "okprov" }, EventArgs.Empty);
            });
            // A refusal would come as a message box.
            Timer refusal = Dialogs.Answer(DialogResult.OK);
            form.CurrentFun = "insert";
            form.procInsert();
            // The timer is stopped so it cannot answer a box raised by a later test.
            refusal.Stop();

            DataRowView order = (DataRowView)form.BindingSrcs["out_order"].Current;
            DataTable stored = comm.callTran(keyLookup("out_order", "order_id", order["order_id"].ToString())).TranDataSet.Tables[0];
            Assert.Equal(1, stored.Rows[0]["status"]);
        }

        [Fact]
        public void CancelledNewOrderLeavesNoRow()
        {
            FormMain main = new FormMain();
            TrFormOrderOut form = (TrFormOrderOut)main.OpenTran("out_order");
            int rows = form.DsCnt.Tables["out_order"].Rows.Count;
            // Closing without saving must leave the table's row count unchanged.
            Dialogs.OnNext<OrderOutForm>(dlg => dlg.Close());
            form.CurrentFun = "insert";
            form.procInsert();
            Assert.Equal(rows, form.DsCnt.Tables["out_order"].Rows.Count);
        }

        [Fact]
        public void KnownPhoneAndAnOpenedOrderFillTheCustomerPanel()
        {
            DataRow order = serverOrder("13900000002", "Wang", "f1", 1m);
            DataTable card = comm.callTran(keyLookup("customer", "phone_num", "13900000002")).TranDataSet.Tables[0];
            card.Rows[0]["card_no"] = "C2";
            TrPackage save = new TrPackage("customer", "save");
            // GetChanges carries only the modified customer row with its new card_no.
            save.TranDataSet.Tables.Add(card.GetChanges());
            comm.callTran(save);
            FormMain main = new FormMain();
            TrFormOrderOut form = (TrFormOrderOut)main.OpenTran("out_order");
            CustPanel cp = new CustPanel();
            // The panel is placed on a Form, as it is on screen, before Init1 passes it the
            // screen's format data set.
            new Form().Controls.Add(cp);
            cp.Init1(form.DsFmt);
            cp.Init2(null);
            cp.PhoneNum = "13900000002";
            // Calling the phone box's lost-focus handler directly runs the lookup, which fills
            // name and address from the known customer and its earlier order.
            Dialogs.Call(cp, "_edtPhone_LostFocus", cp, EventArgs.Empty);
            Assert.Equal("Wang", cp.CustName);
            Assert.Equal("1 Main St", cp.Address);

            // An order opened for editing writes its customer back with the card number kept.
            CustPanel edit = new CustPanel();
            new Form().Controls.Add(edit);
            edit.Init1(form.DsFmt);
            // Init3 loads the panel from the existing order, and saveToTb must keep the card_no
            // set on the customer earlier.
            edit.Init3(order);
            edit.saveToTb();
            Assert.Equal("C2", edit.TbCust.Rows[0]["card_no"]);
        }

        [Fact]
        public void ConfirmedOrderCannotBeEditedAndConfirmNeedsASelection()
        {
            int id = (int)serverOrder("13900000003", "Zhao", "s1", 2m)["order_id"];
            FormMain main = new FormMain();
            TrFormOrderOut form = (TrFormOrderOut)main.OpenTran("out_order");
            form.CurrentFun = "query";
            form.procQuery();

            // The list binds its rows once it has a window, as it has on screen.
            _ = form.MainGrid.InnerGrid.Handle;
            form.MainGrid.InnerGrid.ClearSelection();
            form.CurrentFun = "prov";
            // With no row selected, prov is refused with the select-rows message.
            Assert.Equal("请选择一行或多行", Assert.Throws<Exp>(() => form.procProc()).Message);

            // After only this order is confirmed, its row in the list shows status 1, and update
            // is refused because the order is no longer in its initial state.
            selectOnly(form, id);
            form.procProc();
            TrBindingSrc src = form.BindingSrcs["out_order"];
            src.Position = src.Find("order_id", id);
            Assert.Equal(1, ((DataRowView)src.Current)["status"]);
            form.CurrentFun = "update";
            Assert.Equal("单据不在[初始]状态，不能修改", Assert.Throws<Exp>(() => form.procUpdate()).Message);
        }

        [Fact]
        public void StatusStepsAreRefusedOutOfOrder()
        {
            DataRow order = serverOrder("13900000004", "Sun", "f1", 1m);
            // The same row from serverOrder is sent at every step, so acceptance depends on the
            // status stored on the server, not on the one in the row. deliver and pos fail before
            // prov, and a second prov fails. deliver, sent with a deliverd_by value, then moves
            // the order to 2, and pos moves it to 3.
            Assert.Throws<Exp>(() => comm.callTran(step("deliver", order)));
            Assert.Throws<Exp>(() => comm.callTran(step("pos", order)));
            comm.callTran(step("prov", order));
            Assert.Throws<Exp>(() => comm.callTran(step("prov", order)));
            TrPackage pk = step("deliver", order);
            pk.addObject("deliverd_by", "e1");
            DataRow delivered = comm.callTran(pk).TranDataSet.Tables["out_order"].Rows[0];
            Assert.Equal(2, delivered["status"]);
            Assert.Equal(3, comm.callTran(step("pos", order)).TranDataSet.Tables["out_order"].Rows[0]["status"]);
        }

        [Fact]
        public void AmountsComeFromQuantityAndPriceAndACustomerIsStoredOnce()
        {
            DataRow first = serverOrder("13900000005", "Zhou", "f1", 2m, "s1", 1.5m);
            // The header quantity sums the lines, 2 + 1.5 = 3.5, and the amount is 2 × 12.5 + 1.5
            // × 4 = 31.
            Assert.Equal(3.5m, first["quantity"]);
            Assert.Equal(31m, first["amount"]);
            DataRow second = serverOrder("13900000005", "Zhou", "s1", 1m);
            // A second order for the same phone reuses the stored customer rather than adding
            // another.
            Assert.Equal(first["cust_id"], second["cust_id"]);
            Assert.Single(comm.callTran(keyLookup("customer", "phone_num", "13900000005")).TranDataSet.Tables[0].Rows);
        }
    }
}
