// Part of the stand-in for the application server: the functions every listed transaction has.
using System;
using System.Collections.Generic;
using System.Data;
using Taldaria.Comm;

namespace WaimaiServer
{
    /// <summary>
    /// init, query, query_child, save and delete on a transaction's tables (sys_tran_tbl).
    /// </summary>
    public class GenericTran
    {
        private Store _store;

        public GenericTran(Store store)
        {
            _store = store;
        }

        public void Register(Server srv)
        {
            srv.Generic["init"] = Init;
            srv.Generic["query"] = Query;
            srv.Generic["query_child"] = QueryChild;
            srv.Generic["save"] = Save;
            srv.Generic["delete"] = Delete;
        }

        /// <summary>
        /// The tran's sys_tran_tbl rows, main first (TrForm0 screens have none).
        /// </summary>
        public DataRow[] TranTables(string tranCode)
        {
            List<DataRow> l = new List<DataRow>();
            foreach (DataRow r in _store.Table("sys_tran_tbl").Select())
            {
                if (r["tran_code"].ToString() == tranCode)
                {
                    if (r["tbl_type"].ToString() == "main")
                    {
                        l.Insert(0, r);
                    }
                    else
                    {
                        l.Add(r);
                    }
                }
            }
            if (l.Count == 0)
            {
                throw new Exception("交易[" + tranCode + "]没有表");
            }
            return l.ToArray();
        }

        public DataTable MainTable(string tranCode)
        {
            DataRow tr = TranTables(tranCode)[0];
            if (tr["tbl_type"].ToString() != "main")
            {
                throw new Exception("交易[" + tranCode + "]没有主表");
            }
            return _store.Table(tr["table_name"].ToString());
        }

        private void Init(Session ses, TrPackage req, TrPackage rep)
        {
            DataSet fmt = new DataSet("fmt");
            DataTable tbinfo = fmt.Tables.Add("tbinfo");
            tbinfo.Columns.Add("table");
            tbinfo.Columns.Add("visible");
            tbinfo.Columns.Add("tbl_type");
            DataTable fldinfo = fmt.Tables.Add("fldinfo");
            fldinfo.Columns.Add("table");
            fldinfo.Columns.Add("field");
            fldinfo.Columns.Add("caption");
            fldinfo.Columns.Add("sel");
            foreach (DataRow tr in TranTables(req.TranCode))
            {
                DataTable t = _store.Table(tr["table_name"].ToString());
                rep.TranDataSet.Tables.Add(t.Clone());
                tbinfo.Rows.Add(t.TableName, tr["visible"], tr["tbl_type"]);
                foreach (DataColumn c in t.Columns)
                {
                    string sel = c.ExtendedProperties["sel"] as string ?? "";
                    fldinfo.Rows.Add(t.TableName, c.ColumnName, c.Caption, sel);
                    if (sel != "" && !fmt.Tables.Contains(sel))
                    {
                        fmt.Tables.Add(_store.Sel(sel));
                    }
                }
            }

            DataTable funs = fmt.Tables.Add("funs");
            funs.Columns.Add("fun_code");
            funs.Columns.Add("fun_name");
            funs.Columns.Add("fun_type");
            foreach (DataRow r in _store.Table("sys_tran_fun").Select("", "ord"))
            {
                if (r["tran_code"].ToString() == req.TranCode)
                {
                    funs.Rows.Add(r["fun_code"], r["fun_name"], r["fun_type"]);
                }
            }
            rep.addObject("fmt", fmt);
        }

        private void Query(Session ses, TrPackage req, TrPackage rep)
        {
            rep.TranDataSet.Tables.Add(MainTable(req.TranCode).Copy());
        }

        private void QueryChild(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable main = MainTable(req.TranCode);
            string keyCol = main.PrimaryKey[0].ColumnName;
            string key = req.TranDataSet.Tables[main.TableName].Rows[0][keyCol].ToString();
            foreach (DataRow tr in TranTables(req.TranCode))
            {
                if (tr["tbl_type"].ToString() == "child")
                {
                    DataTable t = _store.Table(tr["table_name"].ToString());
                    rep.TranDataSet.Tables.Add(Store.Copy(t, ChildRows(t, keyCol, key)));
                }
            }
        }

        public static DataRow[] ChildRows(DataTable t, string keyCol, string key)
        {
            List<DataRow> l = new List<DataRow>();
            foreach (DataRow r in t.Select())
            {
                if (r[keyCol].ToString() == key)
                {
                    l.Add(r);
                }
            }
            return l.ToArray();
        }

        private void Save(Session ses, TrPackage req, TrPackage rep)
        {
            DataTable main = MainTable(req.TranCode);
            DataColumn keyCol = main.PrimaryKey[0];
            DataTable src = req.TranDataSet.Tables[main.TableName];
            DataTable res = main.Clone();
            foreach (DataRow s in src.Rows)
            {
                DataRow d;
                object key = s[keyCol.ColumnName];
                if (s.RowState == DataRowState.Modified)
                {
                    object oldKey = s[keyCol.ColumnName, DataRowVersion.Original];
                    d = main.Rows.Find(oldKey);
                    if (d == null)
                    {
                        throw new Exception("编号[" + oldKey + "]不存在");
                    }
                }
                else
                {
                    if (keyCol.DataType == typeof(int) && (key is DBNull || (int)key <= 0))
                    {
                        key = NextKey(main, keyCol);
                    }
                    else if (main.Rows.Find(key) != null)
                    {
                        throw new Exception("编号[" + key + "]已存在");
                    }
                    d = main.NewRow();
                }
                foreach (DataColumn c in main.Columns)
                {
                    if (src.Columns.Contains(c.ColumnName))
                    {
                        d[c] = s[c.ColumnName];
                    }
                }
                d[keyCol] = key;
                if (d.RowState == DataRowState.Detached)
                {
                    main.Rows.Add(d);
                }
                res.ImportRow(d);
            }
            _store.Save();
            res.AcceptChanges();
            rep.TranDataSet.Tables.Add(res);
        }

        public static int NextKey(DataTable t, DataColumn keyCol)
        {
            int max = 0;
            foreach (DataRow r in t.Select())
            {
                if (!(r[keyCol] is DBNull))
                {
                    max = Math.Max(max, (int)r[keyCol]);
                }
            }
            return max + 1;
        }

        private void Delete(Session ses, TrPackage req, TrPackage rep)
        {
            DataRow[] tables = TranTables(req.TranCode);
            DataTable main = MainTable(req.TranCode);
            string keyCol = main.PrimaryKey[0].ColumnName;
            foreach (DataRow s in req.TranDataSet.Tables[main.TableName].Rows)
            {
                DataRow d = main.Rows.Find(s[keyCol]);
                if (d == null)
                {
                    continue;
                }
                foreach (DataRow tr in tables)
                {
                    if (tr["tbl_type"].ToString() == "child")
                    {
                        foreach (DataRow c in ChildRows(_store.Table(tr["table_name"].ToString()), keyCol, s[keyCol].ToString()))
                        {
                            c.Delete();
                        }
                    }
                }
                d.Delete();
            }
            _store.Save();
        }
    }
}
