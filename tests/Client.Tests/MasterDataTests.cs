/*
 * Checks that master data saved through the server comes back. A customer type saved in its screen
 * appears among the customer screen's choices, and a customer keeps its values after a requery. A
 * raw customer save gets server-assigned keys, and delete then removes one row. insert and save
 * drive a TrForm2 by setting CurrentFun to the action name before calling the matching proc
 * method.
 */
using System.Data;
using System.Linq;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.Waimai.Client;
using Xunit;

namespace Client.Tests
{
    [Collection("server")]
    public class MasterDataTests
    {
        public MasterDataTests(ServerFixture fx)
        {
        }

        private static DataRowView insert(TrForm2 form)
        {
            form.CurrentFun = "insert";
            form.procInsert();
            // After procInsert, the new row is the current item of the main table's binding
            // source.
            return (DataRowView)form.BindingSrcs[form.MainTable].Current;
        }

        private static void save(TrForm2 form)
        {
            form.CurrentFun = "save";
            form.procSave();
        }

        [Fact]
        public void SavedTypeIsOfferedInTheCustomerScreenAndKeptOnReload()
        {
            FormMain main = new FormMain();
            TrForm2 types = (TrForm2)main.OpenTran("cust_type");
            DataRowView type = insert(types);
            type["type_code"] = "vip";
            type["type_name"] = "贵宾";
            save(types);

            TrForm2 cust = (TrForm2)main.OpenTran("customer");
            Assert.Contains(cust.DsFmt.Tables["sel_cust_type"].Rows.Cast<DataRow>(), r => r["item_code"].Equals("vip"));
            DataRowView c = insert(cust);
            c["cust_name"] = "张三";
            c["phone_num"] = "13800001111";
            c["cust_type"] = "vip";
            save(cust);
            // Saving writes the server-assigned cust_id back into the bound row.
            int id = (int)c["cust_id"];
            Assert.True(id > 0);

            cust.DsCnt.Tables["customer"].Clear();
            cust.CurrentFun = "query";
            cust.procQuery();
            // Rows.Find works here because the customer table has cust_id as its primary key; it
            // throws without one.
            DataRow back = cust.DsCnt.Tables["customer"].Rows.Find(id);
            Assert.Equal("张三", back["cust_name"]);
            Assert.Equal("vip", back["cust_type"]);
        }

        [Fact]
        public void SaveAssignsNewKeysAndDeleteRemoves()
        {
            CliComm comm = ClientCtx.DEFAULT.CliComm;
            DataTable tb = ModelCashe.DEFAULT.newTable("customer");
            for (int i = 0; i < 2; i++)
            {
                DataRow row = tb.NewRow();
                DataFuns.InitDataRow(row);
                row["cust_name"] = "k" + i;
                tb.Rows.Add(row);
            }
            TrPackage pk = new TrPackage("customer", "save");
            // GetChanges sends only the two added rows.
            pk.TranDataSet.Tables.Add(tb.GetChanges());
            DataTable saved = comm.callTran(pk).TranDataSet.Tables["customer"];
            int k0 = (int)saved.Rows[0]["cust_id"], k1 = (int)saved.Rows[1]["cust_id"];
            // Keys come back in row order, with the second above the first.
            Assert.True(k0 > 0 && k1 > k0);

            // A clone holding just the first saved row is sent to delete, so the second must
            // survive.
            DataTable del = saved.Clone();
            del.ImportRow(saved.Rows[0]);
            pk = new TrPackage("customer", "delete");
            pk.TranDataSet.Tables.Add(del);
            comm.callTran(pk);
            DataTable all = comm.callTran(new TrPackage("customer", "query")).TranDataSet.Tables["customer"];
            Assert.Null(all.Rows.Find(k0));
            Assert.NotNull(all.Rows.Find(k1));
        }
    }
}
