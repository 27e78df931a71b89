// Part of the stand-in for the application server: the "system" transaction.
using System;
using System.Data;
using System.IO;
using Taldaria.Comm;

namespace WaimaiServer
{
    /// <summary>
    /// Login, the data a client loads after login, options and table lookups.
    /// </summary>
    public class SystemTran
    {
        private Store _store;

        public SystemTran(Store store)
        {
            _store = store;
        }

        public void Register(Server srv)
        {
            srv.Handlers["system/login"] = Login;
            srv.Handlers["system/cli_init"] = CliInit;
            srv.Handlers["system/set_option"] = SetOption;
            srv.Handlers["system/get_model"] = GetModel;
            srv.Handlers["system/key_lookup"] = KeyLookup;
            srv.Handlers["system/ping"] = (ses, req, rep) => { };
            srv.Handlers["system/get_logo_names"] = GetLogoNames;
            srv.Handlers["system/upload_file"] = (ses, req, rep) => File.WriteAllBytes(FilePath(req, true), (byte[])req.getObject("data"));
            srv.Handlers["system/download_file"] = (ses, req, rep) => rep.addObject("data", File.ReadAllBytes(FilePath(req, false)));
        }

        private void Login(Session ses, TrPackage req, TrPackage rep)
        {
            DataRow u = _store.Table("sys_user").Rows.Find(req.getObject("user_code") ?? "");
            if (u == null || u["password"].ToString() != (string)req.getObject("password"))
            {
                throw new Exception("用户名或密码错误");
            }
            ses.User = (string)u["user_code"];
            rep.addObject("user_name", u["user_name"].ToString());
        }

        private void CliInit(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable called = _store.Table("called");
            rep.TranDataSet.Tables.Add(Store.Copy(called, called.Select("", "call_time DESC, call_id DESC")));
            DataTable sel = _store.Table("sys_selection");
            rep.TranDataSet.Tables.Add(Store.Copy(sel, sel.Select()));
            DataTable tran = _store.Table("sys_user_tran");
            rep.TranDataSet.Tables.Add(Store.Copy(tran, tran.Select("", "ord")));

            DataTable info = new DataTable("sysInfo");
            info.Columns.Add("opt_code");
            info.Columns.Add("opt_value");
            foreach (DataRow r in _store.Table("sys_option").Select())
            {
                info.Rows.Add(r["opt_code"], r["opt_value"]);
            }
            DataRow u = _store.Table("sys_user").Rows.Find(ses.User);
            info.Rows.Add("is_admin", u["is_admin"].Equals(true) ? "true" : "false");
            rep.TranDataSet.Tables.Add(info);
        }

        private void SetOption(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable opt = _store.Table("sys_option");
            string code = (string)req.getObject("opt_code");
            DataRow r = opt.Rows.Find(code);
            if (r == null)
            {
                r = opt.Rows.Add(code);
            }
            r["opt_value"] = req.getObject("opt_value");
            _store.Save();
        }

        private void GetModel(Session ses, TrPackage req, TrPackage rep)
        {
            // out_order_prt: 打印样本，与 out_order 同列
            string name = (string)req.getObject("table");
            DataTable t = _store.Table(name == "out_order_prt" ? "out_order" : name).Clone();
            t.TableName = name;
            rep.TranDataSet.Tables.Add(t);
        }

        private void KeyLookup(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable t = _store.Table((string)req.getObject("table"));
            string key = (string)req.getObject("key");
            string value = (string)req.getObject("value");
            DataTable c = t.Clone();
            foreach (DataRow r in t.Select())
            {
                if (string.IsNullOrEmpty(value) || r[key].ToString() == value)
                {
                    c.ImportRow(r);
                }
            }
            rep.TranDataSet.Tables.Add(c);
        }

        private void GetLogoNames(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable opt = _store.Table("sys_option");
            DataTable t = new DataTable("logos");
            t.Columns.Add("opt_code");
            t.Columns.Add("opt_value");
            for (int i = 1; i <= 4; i++)
            {
                DataRow r = opt.Rows.Find("opt_logo" + i);
                t.Rows.Add("opt_logo" + i, r == null ? "" : r["opt_value"]);
            }
            rep.addObject("logos", t);
        }

        /// <summary>
        /// 文件放在数据目录的 logos 下。
        /// </summary>
        private string FilePath(TrPackage req, bool create)
        {
            string name = (string)req.getObject("name") ?? "";
            string dir = Path.Combine(_store.DataDir, "logos");
            string f = Path.Combine(dir, name);
            if (create)
            {
                Directory.CreateDirectory(dir);
            }
            else if (!File.Exists(f))
            {
                throw new Exception("文件[" + name + "]不存在");
            }
            return f;
        }
    }
}
