/*
 * Checks order printing against the shared server. It covers a confirmed order printed to a
 * character printer whose port is a temp file, one slip per line item, refusal for an unconfirmed
 * order, and the kitchen dialog. It also covers which printer settings count as complete, how
 * TextPrint fills format sections, and its fallback to the shipped layout. Printing goes through
 * PrintThread.DEFAULT, which is started once for all tests here, and waitFor reads the port file
 * it writes. Pages end in form feeds, so n form feeds split into n + 1 parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.CustControls;
using Taldaria.Misc;
using Taldaria.Waimai.Client;
using Xunit;

namespace Client.Tests
{
    [Collection("server")]
    public class PrintTests
    {
        private static bool _started;

        public PrintTests(ServerFixture fx)
        {
            // xUnit builds a new instance per test, so the static flag keeps the shared print
            // thread from being started more than once.
            if (!_started)
            {
                PrintThread.DEFAULT.Start();
                _started = true;
            }
        }

        /// <summary>
        /// Routes take-out printing to one character printer at port, with per-line slips and the
        /// second printer turned off.
        /// </summary>
        private static void charPrinter(string port)
        {
            ClientConfig cfg = ClientConfig.DEFAULT;
            cfg.setConfig(ClientConfig.CFG_PRINT_ENABLE_OUT, "true");
            cfg.setConfig(ClientConfig.CFG_PRINT_TYPE, ClientConfig.PRTTYPE_CHAR);
            cfg.setConfig(ClientConfig.CFG_PRINT_PORT, port);
            cfg.setConfig(ClientConfig.CFG_PRINT_LINE_OUT, "false");
            cfg.setConfig(ClientConfig.CFG_PRINT2_ENABLE_OUT, "false");
        }

        private static string waitFor(string file)
        {
            // Waits up to about five seconds for the file, then 300 ms more so the print thread
            // can finish writing before it is read.
            for (int i = 0; i < 50 && !File.Exists(file); i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(300);
            return File.ReadAllText(file);
        }

        [Fact]
        public void ConfirmedOrderPrintsEachCopyWithItsNameToTheCharPrinter()
        {
            string port = Path.GetTempFileName();
            // The temp file is deleted so that its reappearance shows the printer wrote.
            File.Delete(port);
            charPrinter(port);
            DataTable fmt = TextPrint.getTableFmt("out_order.fmt");
            // Setting the copy entry to 2 and saving writes a local out_order.fmt under the
            // program's fmt folder; it is deleted in finally so later tests load the shipped
            // layout.
            foreach (DataRow row in fmt.Rows)
            {
                if (row["fmt_name"].Equals("copy"))
                {
                    row["fmt_cont"] = "2";
                }
            }
            TextPrint.saveFormat(fmt);
            string saved = Path.Combine(CtrlUtils.getExecPath(), "fmt", "out_order.fmt");
            try
            {
                FormMain main = new FormMain();
                TrFormOrderOut form = (TrFormOrderOut)main.OpenTran("out_order");
                _ = form.MainGrid.InnerGrid.Handle;
                form.CurrentFun = "insert";
                Dialogs.OnNext<OrderOutForm>(dlg =>
                {
                    CustPanel cp = Priv.Get<CustPanel>(dlg, "_custPanel");
                    cp.PhoneNum = "13900000009";
                    cp.CustName = "Print";
                    TrBindingSrc menu = Priv.Get<TrBindingSrc>(dlg, "_srcMenu");
                    menu.Position = menu.Find("item_code", "f1");
                    Dialogs.Call(dlg, "addItem");
                    Dialogs.Call(dlg, "btnSave_Click", new System.Windows.Forms.Button { Tag = "ok" }, EventArgs.Empty);
                });
                form.procInsert();
                // The new row's binding position is used as its grid row index to select it for
                // prov.
                form.MainGrid.InnerGrid.Rows[form.BindingSrcs["out_order"].Position].Selected = true;
                form.CurrentFun = "prov";
                form.procProc();
                form.CurrentFun = "print";
                form.procPrint();

                string text = waitFor(port);
                // Two copies give two form feeds, and each page carries its copy's name. The f1
                // line prints name, quantity 1, price 12.5 and amount 1 × 12.5.
                Assert.Equal(2, text.Split('\f').Length - 1);
                Assert.Contains("客户", text.Split('\f')[0]);
                Assert.Contains("厨房", text.Split('\f')[1]);
                Assert.Contains("Fish 1 12.5 12.5", text);
            }
            finally
            {
                File.Delete(saved);
                File.Delete(port);
            }
        }

        [Fact]
        public void LineOutPrintsEachItemAsItsOwnSlip()
        {
            string port = Path.GetTempFileName();
            File.Delete(port);
            charPrinter(port);
            ClientConfig.DEFAULT.setConfig(ClientConfig.CFG_PRINT_LINE_OUT, "true");
            try
            {
                int id = (int)OrderTests.serverOrder("13900000041", "Slip", "f1", 1m, "s1", 2m)["order_id"];
                TrFormOrderOut form = (TrFormOrderOut)new FormMain().OpenTran("out_order");
                form.CurrentFun = "query";
                form.procQuery();
                _ = form.MainGrid.InnerGrid.Handle;
                TrBindingSrc src = form.BindingSrcs["out_order"];
                src.Position = src.Find("order_id", id);
                form.MainGrid.InnerGrid.Rows[src.Position].Selected = true;
                form.CurrentFun = "prov";
                form.procProc();
                form.CurrentFun = "print";
                form.procPrint();

                string[] slips = waitFor(port).Split('\f');
                // Two items with line-out on give two slips, so three parts: Fish is alone on the
                // first, and Soup shows 2 × 4 = 8 on the second.
                Assert.Equal(3, slips.Length);
                Assert.Contains("Fish 1 12.5 12.5", slips[0]);
                Assert.DoesNotContain("Soup", slips[0]);
                Assert.Contains("Soup 2 4 8", slips[1]);
            }
            finally
            {
                ClientConfig.DEFAULT.setConfig(ClientConfig.CFG_PRINT_LINE_OUT, "false");
                File.Delete(port);
            }
        }

        [Fact]
        public void OrderNotConfirmedIsNotPrinted()
        {
            FormMain main = new FormMain();
            TrFormOrderOut form = (TrFormOrderOut)main.OpenTran("out_order");
            TrBindingSrc src = form.BindingSrcs["out_order"];
            // AddNew gives an unsaved row that never passed prov, so print is refused with the
            // status message.
            src.AddNew();
            form.CurrentFun = "print";
            Assert.Equal("单据在[审核｜关闭]状态，不能打印", Assert.Throws<Exp>(() => form.procPrint()).Message);
        }

        [Fact]
        public void KitchenDialogRunsTwiceOnOneCartAndLeavesItWritable()
        {
            TrFormOrderOut form = (TrFormOrderOut)new FormMain().OpenTran("out_order");
            DataTable cart = ModelCashe.DEFAULT.newTable("outo_item");
            DataRow line = cart.NewRow();
            DataFuns.InitDataRow(line);
            cart.Rows.Add(line);
            // Runs the dialog twice on the same cart, each time clicking OK from inside its modal
            // loop.
            for (int i = 0; i < 2; i++)
            {
                // FormKitPrt is looked up by name in the client assembly and created through
                // Activator.
                Form dlg = (Form)Activator.CreateInstance(typeof(FormMain).Assembly.GetType("Taldaria.Waimai.Client.FormKitPrt"));
                Dialogs.Call(dlg, "Init", null, cart, form.DsFmt);
                Dialogs.OnNext<Form>(f => Dialogs.Call(f, "_btnOk_Click", f, EventArgs.Empty));
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                dlg.Dispose();
            }
            // Writing quantity after both runs must not throw, and the line must be flagged as
            // printed.
            line["quantity"] = 2m;
            Assert.Equal(true, line["prt_flag"]);
        }

        [Fact]
        public void PrtTypeIsEmptyUntilItsSettingsAreThere()
        {
            ClientConfig cfg = ClientConfig.DEFAULT;
            cfg.setConfig(ClientConfig.CFG_PRINT_TYPE, "char");
            cfg.setConfig(ClientConfig.CFG_PRINT_PORT, "");
            // A char printer with an empty port counts as not set up, so its type reads as empty.
            Assert.Equal("", cfg.getPrtType());
            cfg.setConfig(ClientConfig.CFG_PRINT_PORT, "/tmp/x");
            Assert.Equal("char", cfg.getPrtType());
            cfg.setConfig(ClientConfig.CFG_PRINT2_TYPE, "graph");
            cfg.setConfig(ClientConfig.CFG_PRINTER2_NAME, "PDF");
            cfg.setConfig(ClientConfig.CFG_PRINT2_FONT_NAME, "DejaVu Sans");
            cfg.setConfig(ClientConfig.CFG_PRINT2_FONT_SIZE, "");
            // The graph second printer with no font size reads as empty, and laser reads as empty
            // as well.
            Assert.Equal("", cfg.getPrtType2());
            cfg.setConfig(ClientConfig.CFG_PRINT2_TYPE, "laser");
            Assert.Equal("", cfg.getPrtType2());
        }

        [Fact]
        public void TextPrintFillsSectionsFieldsAndWraps()
        {
            DataTable fmt = new DataTable("t.fmt");
            fmt.Columns.Add("fmt_name");
            fmt.Columns.Add("fmt_cont");
            fmt.Rows.Add("head", "No.{order_id} {CPNAME}");
            fmt.Rows.Add("body", "{food_code.text} x{quantity}{missing}");
            DataTable items = new DataTable();
            items.Columns.Add("food_code.text");
            items.Columns.Add("quantity", typeof(decimal));
            DataRow item = items.Rows.Add("鱼香肉丝盖饭", 2m);
            StringWriter sw = new StringWriter();
            TextPrint prt = new TextPrint(sw);
            Hashtable head = new Hashtable();
            head["order_id"] = 7;
            head["CPNAME"] = "厨房";
            // The head section takes its values from a Hashtable and the body from a DataRow;
            // {missing}, which the row lacks, prints as nothing.
            prt.PrintFmt(fmt, "head", head);
            prt.PrintFmt(fmt, "body", item, new Dictionary<string, string>());
            prt.nextPage();
            // Each PrintFmt writes one line, and nextPage adds a form feed.
            Assert.Equal("No.7 厨房" + Environment.NewLine + "鱼香肉丝盖饭 x2" + Environment.NewLine + "\f", sw.ToString());
            // 全角字占两列
            Assert.Equal("鱼香肉丝" + Environment.NewLine + "盖饭 x2", TxtUtils.WrapText("鱼香肉丝盖饭 x2", 8));
        }

        [Fact]
        public void LayoutFallsBackToTheShippedDef()
        {
            // getTableFmt returns a table named after the file with a single main section, loaded
            // from the shipped definition.
            DataTable fmt = TextPrint.getTableFmt("dlv_list.fmt");
            Assert.Equal("dlv_list.fmt", fmt.TableName);
            Assert.Single(fmt.Select("fmt_name = 'main'"));
        }
    }
}
