// Part of the stand-in for the application server: cash accounts.
using System;
using System.Collections.Generic;
using System.Data;
using Taldaria.Comm;

namespace WaimaiServer
{
    /// <summary>
    /// cash_acc (movements in cash_log). holder is who keeps the account, "" once handed over;
    /// def_user is the user whose default account it is. dc_flag 1 借 (in), 2 贷 (out);
    /// orig_type 0 手工往来, 3 外卖订单.
    /// </summary>
    public class CashTran
    {
        private Store _store;

        public CashTran(Store store)
        {
            _store = store;
        }

        public void Register(Server srv)
        {
            srv.Handlers["cash_acc/refresh"] = srv.Generic["query"];
            srv.Handlers["cash_acc/receive"] = (ses, req, rep) => Each(ses, req, rep, Receive);
            srv.Handlers["cash_acc/pay"] = (ses, req, rep) => Each(ses, req, rep, Pay);
            srv.Handlers["cash_acc/hand_over"] = (ses, req, rep) => Each(ses, req, rep, HandOver);
            srv.Handlers["cash_acc/hand_over1"] = srv.Handlers["cash_acc/hand_over"];
            srv.Handlers["cash_acc/take_over"] = (ses, req, rep) => Each(ses, req, rep, TakeOver);
            srv.Handlers["cash_acc/default"] = (ses, req, rep) => Each(ses, req, rep, (s, q, a) => SetDefault(a, s.User));
        }

        /// <summary>
        /// 对所发的每个账户执行 f，按所发顺序返回更新后的行；有一个失败则全部不改。
        /// </summary>
        private void Each(Session ses, TrPackage req, TrPackage rep, Action<Session, TrPackage, DataRow> f)
        {
            DataTable t = _store.Table("cash_acc");
            List<DataRow> l = new List<DataRow>();
            foreach (DataRow s in req.TranDataSet.Tables["cash_acc"].Rows)
            {
                DataRow a = t.Rows.Find(s["acc_code"]);
                if (a == null)
                {
                    throw new Exception("账户[" + s["acc_code"] + "]不存在");
                }
                f(ses, req, a);
                l.Add(a);
            }
            _store.Save();
            rep.TranDataSet.Tables.Add(Store.Copy(t, l.ToArray()));
        }

        private void Receive(Session ses, TrPackage req, DataRow a)
        {
            decimal amt = Convert.ToDecimal(req.getObject("amt"));
            a["balance"] = (decimal)a["balance"] + amt;
            Log(a, 0, 1, amt, ses.User, req.getObject("remark"), 0);
        }

        private void Pay(Session ses, TrPackage req, DataRow a)
        {
            decimal amt = Convert.ToDecimal(req.getObject("amt"));
            a["balance"] = (decimal)a["balance"] - amt;
            Log(a, 0, 2, amt, ses.User, req.getObject("remark"), 0);
        }

        /// <summary>
        /// 交出：只能交出自己持有的账户，余额随账户转出，不再是默认账户。
        /// </summary>
        private void HandOver(Session ses, TrPackage req, DataRow a)
        {
            if (a["holder"].ToString() != ses.User)
            {
                throw new Exception("账户[" + a["acc_name"] + "]不在您手中，不能交出");
            }
            a["holder"] = "";
            a["def_user"] = "";
            Log(a, 0, 2, (decimal)a["balance"], ses.User, req.getObject("remark"), 0);
        }

        private void TakeOver(Session ses, TrPackage req, DataRow a)
        {
            if (a["holder"].ToString() != "")
            {
                throw new Exception("账户[" + a["acc_name"] + "]未交出，不能接收");
            }
            a["holder"] = ses.User;
            Log(a, 0, 1, (decimal)a["balance"], ses.User, req.getObject("remark"), 0);
            if (true.Equals(req.getObject("default")))
            {
                SetDefault(a, ses.User);
            }
        }

        /// <summary>
        /// 设为用户的默认账户；每个用户只有一个默认账户。
        /// </summary>
        private void SetDefault(DataRow a, string user)
        {
            foreach (DataRow r in a.Table.Select())
            {
                if (r["def_user"].ToString() == user)
                {
                    r["def_user"] = "";
                }
            }
            a["def_user"] = user;
        }

        public void Log(DataRow a, int origType, int dcFlag, decimal amt, string user, object remark, int orderId)
        {
            DataTable t = _store.Table("cash_log");
            t.Rows.Add(GenericTran.NextKey(t, t.PrimaryKey[0]), a["acc_code"], DateTime.Now, origType, dcFlag,
                amt, user, (remark ?? "").ToString(), orderId);
        }

        /// <summary>
        /// 收款的订单记入用户的默认账户，每单一条；用户没有默认账户则不记。
        /// </summary>
        public void CreditOrder(string user, DataRow o)
        {
            foreach (DataRow a in _store.Table("cash_acc").Select())
            {
                if (a["def_user"].ToString() == user)
                {
                    a["balance"] = (decimal)a["balance"] + (decimal)o["amount"];
                    Log(a, 3, 1, (decimal)o["amount"], user, "", (int)o["order_id"]);
                    return;
                }
            }
        }
    }
}
