// Part of the stand-in for the application server: takeaway orders and the call log.
using System;
using System.Collections.Generic;
using System.Data;
using Taldaria.Comm;

namespace WaimaiServer
{
    /// <summary>
    /// out_order (orders, items, their customers and addresses) and called (incoming calls).
    /// Order status: 0 已下单, 1 已确认, 2 已送货, 3 已归档, 4 已作废.
    /// </summary>
    public class OrderTran
    {
        private Store _store;

        public OrderTran(Store store)
        {
            _store = store;
        }

        public void Register(Server srv)
        {
            srv.Handlers["out_order/query"] = Query;
            srv.Handlers["out_order/query_by_phone"] = QueryByPhone;
            srv.Handlers["out_order/get_menu"] = GetMenu;
            srv.Handlers["out_order/get_cust_by_phone"] = GetCustByPhone;
            srv.Handlers["out_order/get_cust_by_order"] = GetCustByOrder;
            srv.Handlers["out_order/get_cust_addr"] = (ses, req, rep) => rep.TranDataSet.Tables.Add(Addrs(req.getObject("cust_id")));
            srv.Handlers["out_order/insert"] = Save;
            srv.Handlers["out_order/update"] = Save;
            srv.Handlers["out_order/prov"] = (ses, req, rep) => SetStatus(ses, req, rep, 0, 0, 1, "订单[{0}]不在[已下单]状态");
            srv.Handlers["out_order/deliver"] = (ses, req, rep) => SetStatus(ses, req, rep, 1, 1, 2, "订单[{0}]不在[已确认]状态");
            srv.Handlers["out_order/pos"] = (ses, req, rep) => SetStatus(ses, req, rep, 1, 2, 3, "订单[{0}]不能收款");
            srv.Handlers["called/query"] = CalledQuery;
            srv.Handlers["called/call_in"] = CallIn;
        }

        private void Query(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable t = _store.Table("out_order");
            rep.TranDataSet.Tables.Add(Store.Copy(t, t.Select("", "order_time DESC, order_id DESC")));
            rep.TranDataSet.Tables.Add(Deliverers());
        }

        private void QueryByPhone(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable t = _store.Table("out_order");
            string custId = req.getObject("cust_id").ToString();
            DateTime date = ((DateTime)req.getObject("date")).Date;
            List<DataRow> l = new List<DataRow>();
            foreach (DataRow r in t.Select("", "order_time DESC, order_id DESC"))
            {
                if (r["cust_id"].ToString() == custId && r["order_time"] is DateTime && ((DateTime)r["order_time"]).Date == date)
                {
                    l.Add(r);
                }
            }
            rep.TranDataSet.Tables.Add(Store.Copy(t, l.ToArray()));
            rep.TranDataSet.Tables.Add(Deliverers());
        }

        /// <summary>
        /// 送餐员：每个 employee 一行，不存盘。
        /// </summary>
        private DataTable Deliverers()
        {
            DataTable d = _store.Table("deliverd_by").Clone();
            foreach (DataRow e in _store.Table("employee").Select())
            {
                d.Rows.Add(e["emp_code"], e["emp_name"], e["phone_num"]);
            }
            d.AcceptChanges();
            return d;
        }

        private void GetMenu(Session ses, TrPackage req, TrPackage rep)
        {
            rep.TranDataSet.Tables.Add(_store.Table("food_type").Copy());
            DataTable m = _store.Table("menu_item").Copy();
            m.Columns.Add("quantity", typeof(decimal));
            m.Columns.Add("remark", typeof(string));
            foreach (DataRow r in m.Rows)
            {
                r["quantity"] = 1m;
                r["remark"] = "";
            }
            m.AcceptChanges();
            rep.TranDataSet.Tables.Add(m);
        }

        private DataRow[] CustByPhone(string phone)
        {
            if (string.IsNullOrEmpty(phone))
            {
                return new DataRow[0];
            }
            return GenericTran.ChildRows(_store.Table("customer"), "phone_num", phone);
        }

        private DataTable Addrs(object custId)
        {
            DataTable t = _store.Table("cust_addr");
            return Store.Copy(t, GenericTran.ChildRows(t, "cust_id", custId.ToString()));
        }

        private void GetCustByPhone(Session ses, TrPackage req, TrPackage rep)
        {
            DataRow[] cs = CustByPhone((string)req.getObject("phone"));
            rep.TranDataSet.Tables.Add(Store.Copy(_store.Table("customer"), cs));
            rep.TranDataSet.Tables.Add(Addrs(cs.Length > 0 ? cs[0]["cust_id"] : 0));
        }

        private void GetCustByOrder(Session ses, TrPackage req, TrPackage rep)
        {
            object custId = req.TranDataSet.Tables["out_order"].Rows[0]["cust_id"];
            DataTable c = _store.Table("customer");
            rep.TranDataSet.Tables.Add(Store.Copy(c, GenericTran.ChildRows(c, "cust_id", custId.ToString())));
            rep.TranDataSet.Tables.Add(Addrs(custId));
        }

        /// <summary>
        /// insert / update: 订单行、明细行和客户行；客户按编号或电话找到则更新，否则新建。
        /// </summary>
        private void Save(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable orders = _store.Table("out_order");
            DataTable items = _store.Table("outo_item");
            DataTable menu = _store.Table("menu_item");
            DataRow s = req.TranDataSet.Tables["out_order"].Rows[0];
            DataRow o;
            if (req.FunCode == "update")
            {
                o = orders.Rows.Find(s["order_id"]);
                if (o == null || !o["status"].Equals(0))
                {
                    throw new Exception("单据不在[初始]状态，不能修改");
                }
                foreach (DataRow r in GenericTran.ChildRows(items, "order_id", o["order_id"].ToString()))
                {
                    r.Delete();
                }
            }
            else
            {
                o = orders.NewRow();
                o["order_id"] = GenericTran.NextKey(orders, orders.PrimaryKey[0]);
                o["order_time"] = DateTime.Now;
                o["status"] = 0;
                o["user_code"] = ses.User;
                o["deliverd_by"] = "";
                orders.Rows.Add(o);
            }

            DataRow c = SaveCust(req.TranDataSet.Tables["customer"].Rows[0]);
            string addr = s["address.text"].ToString();
            o["cust_id"] = c["cust_id"];
            o["cust_name"] = c["cust_name"];
            o["phone_num"] = c["phone_num"];
            o["address"] = addr == "" ? 0 : AddrId(c, addr);
            o["address.text"] = addr;
            o["reserv_time"] = s["reserv_time"];
            o["resource"] = s["resource"].ToString();
            o["remark"] = s["remark"].ToString();

            List<DataRow> l = new List<DataRow>();
            decimal qty = 0, amount = 0;
            foreach (DataRow si in req.TranDataSet.Tables["outo_item"].Rows)
            {
                DataRow m = menu.Rows.Find(si["food_code"]);
                if (m == null)
                {
                    throw new Exception("菜品[" + si["food_code"] + "]不存在");
                }
                decimal q = Dec(si["quantity"]);
                decimal p = Dec(si["price"]) != 0 ? Dec(si["price"]) : Dec(m["price"]);
                DataRow i = items.NewRow();
                i["item_id"] = GenericTran.NextKey(items, items.PrimaryKey[0]);
                i["order_id"] = o["order_id"];
                i["food_code"] = m["item_code"];
                i["food_code.text"] = m["item_name"];
                i["quantity"] = q;
                i["price"] = p;
                i["amount"] = q * p;
                i["remark"] = si["remark"].ToString();
                i["prt_num"] = 0;
                items.Rows.Add(i);
                l.Add(i);
                qty += q;
                amount += q * p;
            }
            if (l.Count == 0)
            {
                throw new Exception("请添加菜品");
            }
            o["quantity"] = qty;
            o["amount"] = amount;
            _store.Save();
            rep.TranDataSet.Tables.Add(Store.Copy(orders, new DataRow[] { o }));
            rep.TranDataSet.Tables.Add(Store.Copy(items, l.ToArray()));
        }

        private static decimal Dec(object v)
        {
            return v is decimal ? (decimal)v : 0;
        }

        private DataRow SaveCust(DataRow s)
        {
            DataTable t = _store.Table("customer");
            DataRow c = s["cust_id"] is int && (int)s["cust_id"] > 0 ? t.Rows.Find(s["cust_id"]) : null;
            if (c == null)
            {
                DataRow[] same = CustByPhone(s["phone_num"].ToString());
                c = same.Length > 0 ? same[0] : null;
            }
            if (c == null)
            {
                c = t.NewRow();
                c["cust_id"] = GenericTran.NextKey(t, t.PrimaryKey[0]);
                c["address"] = "";
                t.Rows.Add(c);
            }
            foreach (string f in new string[] { "cust_name", "phone_num", "cust_type", "cust_region", "remark", "card_no" })
            {
                c[f] = s[f].ToString();
            }
            return c;
        }

        /// <summary>
        /// 客户的这个地址；没有则新增，第一个地址为默认。
        /// </summary>
        private int AddrId(DataRow c, string addr)
        {
            DataTable t = _store.Table("cust_addr");
            DataRow[] rows = GenericTran.ChildRows(t, "cust_id", c["cust_id"].ToString());
            foreach (DataRow r in rows)
            {
                if (r["addr"].ToString() == addr)
                {
                    return (int)r["addr_id"];
                }
            }
            int id = GenericTran.NextKey(t, t.PrimaryKey[0]);
            t.Rows.Add(id, c["cust_id"], addr, rows.Length == 0 ? 1 : 0);
            if (rows.Length == 0)
            {
                // 默认地址也显示在客户资料里
                c["address"] = addr;
            }
            return id;
        }

        /// <summary>
        /// 所选订单一起改状态，有一个不符合则全部不改；收款记入用户的默认出纳账。
        /// </summary>
        private void SetStatus(Session ses, TrPackage req, TrPackage rep, int from, int to, int status, string err)
        {
            DataTable t = _store.Table("out_order");
            List<DataRow> l = new List<DataRow>();
            foreach (DataRow s in req.TranDataSet.Tables["out_order"].Rows)
            {
                DataRow o = t.Rows.Find(s["order_id"]);
                if (o == null || !(o["status"] is int) || (int)o["status"] < from || (int)o["status"] > to)
                {
                    throw new Exception(string.Format(err, s["order_id"]));
                }
                o["status"] = status;
                if (status == 2)
                {
                    o["deliverd_by"] = req.getObject("deliverd_by") ?? "";
                }
                if (status == 3)
                {
                    new CashTran(_store).CreditOrder(ses.User, o);
                }
                l.Add(o);
            }
            _store.Save();
            rep.TranDataSet.Tables.Add(Store.Copy(t, l.ToArray()));
        }

        private void CalledQuery(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable t = _store.Table("called");
            rep.TranDataSet.Tables.Add(Store.Copy(t, t.Select("", "call_time DESC, call_id DESC")));
        }

        /// <summary>
        /// 记一条来电；按电话找客户，地址取默认地址，否则第一个，否则客户资料上的地址。
        /// </summary>
        private void CallIn(Session ses, TrPackage req, TrPackage rep)
        {
            string phone = (string)req.getObject("phone");
            DataTable t = _store.Table("called");
            DataRow r = t.NewRow();
            r["call_id"] = GenericTran.NextKey(t, t.PrimaryKey[0]);
            r["call_time"] = DateTime.Now;
            r["phone"] = phone ?? "";
            r["line"] = req.getObject("line") ?? "";
            r["cust_id"] = 0;
            r["cust_name"] = "";
            r["address"] = "";
            DataRow[] cs = CustByPhone(phone);
            if (cs.Length > 0)
            {
                DataRow c = cs[0];
                DataRow[] addrs = GenericTran.ChildRows(_store.Table("cust_addr"), "cust_id", c["cust_id"].ToString());
                DataRow a = addrs.Length > 0 ? addrs[0] : null;
                foreach (DataRow x in addrs)
                {
                    if (x["def_flag"].Equals(1))
                    {
                        a = x;
                        break;
                    }
                }
                r["cust_id"] = c["cust_id"];
                r["cust_name"] = c["cust_name"];
                r["address"] = a != null ? a["addr"] : c["address"];
            }
            t.Rows.Add(r);
            _store.Save();
            rep.TranDataSet.Tables.Add(Store.Copy(t, new DataRow[] { r }));
        }
    }
}
