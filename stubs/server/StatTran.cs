// Part of the stand-in for the application server: sales statistics.
using System;
using System.Data;
using Taldaria.Comm;

namespace WaimaiServer
{
    /// <summary>
    /// statistics/stat: orders of the date range (begin..end, whole days), all but void ones,
    /// summed by day or month, dish, delivery person, customer region and customer type.
    /// </summary>
    public class StatTran
    {
        private Store _store;

        public StatTran(Store store)
        {
            _store = store;
        }

        public void Register(Server srv)
        {
            srv.Handlers["statistics/stat"] = Stat;
        }

        private void Stat(Session ses, TrPackage req, TrPackage rep)
        {
            DateTime begin = Convert.ToDateTime(req.getObject("begin")).Date;
            DateTime end = Convert.ToDateTime(req.getObject("end")).Date;
            string fmt = "月".Equals(req.getObject("dencity")) ? "yyyy-MM" : "MM-dd";
            DataTable amt = _store.Table("stat_amt").Clone();
            DataTable food = _store.Table("stat_food").Clone();
            DataTable dlv = _store.Table("stat_dlv").Clone();
            DataTable region = _store.Table("stat_region").Clone();
            DataTable type = _store.Table("stat_type").Clone();
            DataTable items = _store.Table("outo_item");
            foreach (DataRow o in _store.Table("out_order").Select("", "order_time, order_id"))
            {
                // 已作废(4)不计
                if (!(o["order_time"] is DateTime) || !(o["status"] is int) || (int)o["status"] == 4)
                {
                    continue;
                }
                DateTime t = (DateTime)o["order_time"];
                if (t.Date < begin || t.Date > end)
                {
                    continue;
                }
                decimal qty = Dec(o["quantity"]), sum = Dec(o["amount"]);
                Add(amt, t.ToString(fmt), qty, sum);
                foreach (DataRow i in GenericTran.ChildRows(items, "order_id", o["order_id"].ToString()))
                {
                    DataRow r = Row(food, i["food_code.text"].ToString());
                    r["qty_sum"] = (decimal)r["qty_sum"] + Dec(i["quantity"]);
                    r["amt_sum"] = (decimal)r["amt_sum"] + Dec(i["amount"]);
                }
                string emp = o["deliverd_by"].ToString();
                if (emp != "")
                {
                    Add(dlv, Name("employee", emp), qty, sum);
                }
                DataRow c = _store.Table("customer").Rows.Find(o["cust_id"]);
                Add(region, c == null ? "" : Name("cust_region", c["cust_region"].ToString()), qty, sum);
                Add(type, c == null ? "" : Name("cust_type", c["cust_type"].ToString()), qty, sum);
            }
            foreach (DataTable s in new DataTable[] { amt, food, dlv, region, type })
            {
                s.AcceptChanges();
                rep.TranDataSet.Tables.Add(s);
            }
        }

        private static decimal Dec(object v)
        {
            return v is decimal ? (decimal)v : 0;
        }

        /// <summary>
        /// 编号对应的名称（表的第二列），找不到则用编号。
        /// </summary>
        private string Name(string table, string code)
        {
            DataRow r = _store.Table(table).Rows.Find(code);
            return r == null ? code : r[1].ToString();
        }

        /// <summary>
        /// 名称为 name 的行，没有则加一行全零的。
        /// </summary>
        private static DataRow Row(DataTable t, string name)
        {
            foreach (DataRow r in t.Rows)
            {
                if (r["name"].ToString() == name)
                {
                    return r;
                }
            }
            DataRow n = t.NewRow();
            foreach (DataColumn col in t.Columns)
            {
                n[col] = col.DataType == typeof(decimal) ? (object)0m : name;
            }
            t.Rows.Add(n);
            return n;
        }

        /// <summary>
        /// 订单数 qty_sum，数量 qty_sum1，金额 amt_sum。
        /// </summary>
        private static void Add(DataTable t, string name, decimal qty, decimal sum)
        {
            DataRow r = Row(t, name);
            r["qty_sum"] = (decimal)r["qty_sum"] + 1;
            r["qty_sum1"] = (decimal)r["qty_sum1"] + qty;
            r["amt_sum"] = (decimal)r["amt_sum"] + sum;
        }
    }
}
