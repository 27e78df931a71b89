// Part of the stand-in for the application server: stock-in and stock-out bills.
using System;
using System.Collections.Generic;
using System.Data;
using Taldaria.Comm;

namespace WaimaiServer
{
    /// <summary>
    /// inv_inbill (lines inv_inline) and inv_outbill (lines inv_outline), one code for both.
    /// Bill state: 1 初始, 2 关闭.
    /// </summary>
    public class InvTran
    {
        private Store _store;

        public InvTran(Store store)
        {
            _store = store;
        }

        public void Register(Server srv)
        {
            foreach (string kind in new string[] { "in", "out" })
            {
                string h = "inv_" + kind + "bill";
                string l = "inv_" + kind + "line";
                // 菜单与外卖订单相同
                srv.Handlers[h + "/get_menu"] = srv.Handlers["out_order/get_menu"];
                srv.Handlers[h + "/insert"] = (ses, req, rep) => Save(ses, req, rep, h, l);
                srv.Handlers[h + "/update"] = srv.Handlers[h + "/insert"];
                srv.Handlers[h + "/close"] = (ses, req, rep) => Close(req, rep, h);
            }
        }

        /// <summary>
        /// insert / update: 单据头和明细行；修改时换掉原有明细，数量为明细数量之和。
        /// </summary>
        private void Save(Session ses, TrPackage req, TrPackage rep, string hName, string lName)
        {
            DataTable heads = _store.Table(hName);
            DataTable lines = _store.Table(lName);
            DataTable menu = _store.Table("menu_item");
            DataRow s = req.TranDataSet.Tables[hName].Rows[0];
            DataRow b;
            if (req.FunCode == "update")
            {
                b = heads.Rows.Find(s["bill_id"]);
                if (b == null || !b["state"].Equals(1))
                {
                    throw new Exception("单据不在[初始]状态，不能修改");
                }
                foreach (DataRow r in GenericTran.ChildRows(lines, "bill_id", b["bill_id"].ToString()))
                {
                    r.Delete();
                }
            }
            else
            {
                b = heads.NewRow();
                b["bill_id"] = GenericTran.NextKey(heads, heads.PrimaryKey[0]);
                b["bill_time"] = DateTime.Now;
                b["state"] = 1;
                b["user_code"] = ses.User;
                heads.Rows.Add(b);
            }
            b["remark"] = s["remark"].ToString();

            List<DataRow> l = new List<DataRow>();
            decimal qty = 0;
            foreach (DataRow si in req.TranDataSet.Tables[lName].Rows)
            {
                if (si.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                DataRow m = menu.Rows.Find(si["food_code"]);
                if (m == null)
                {
                    throw new Exception("菜品[" + si["food_code"] + "]不存在");
                }
                decimal q = si["qty"] is decimal ? (decimal)si["qty"] : 0;
                DataRow i = lines.NewRow();
                i["line_id"] = GenericTran.NextKey(lines, lines.PrimaryKey[0]);
                i["bill_id"] = b["bill_id"];
                i["food_code"] = m["item_code"];
                i["food_code.text"] = m["item_name"];
                i["qty"] = q;
                i["remark"] = si["remark"].ToString();
                lines.Rows.Add(i);
                l.Add(i);
                qty += q;
            }
            if (l.Count == 0)
            {
                throw new Exception("请添加菜品");
            }
            b["qty"] = qty;
            _store.Save();
            rep.TranDataSet.Tables.Add(Store.Copy(heads, new DataRow[] { b }));
            rep.TranDataSet.Tables.Add(Store.Copy(lines, l.ToArray()));
        }

        /// <summary>
        /// 所选单据一起关闭，有一个不在初始状态则全部不改。
        /// </summary>
        private void Close(TrPackage req, TrPackage rep, string hName)
        {
            DataTable heads = _store.Table(hName);
            List<DataRow> l = new List<DataRow>();
            foreach (DataRow s in req.TranDataSet.Tables[hName].Rows)
            {
                DataRow b = heads.Rows.Find(s["bill_id"]);
                if (b == null || !b["state"].Equals(1))
                {
                    throw new Exception("单据[" + s["bill_id"] + "]不在[初始]状态");
                }
                b["state"] = 2;
                l.Add(b);
            }
            _store.Save();
            rep.TranDataSet.Tables.Add(Store.Copy(heads, l.ToArray()));
        }
    }
}
