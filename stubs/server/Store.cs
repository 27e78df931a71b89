// Part of the stand-in for the application server: the tables, kept in one DataSet and one file.
using System;
using System.Data;
using System.IO;

namespace WaimaiServer
{
    /// <summary>
    /// All tables in one DataSet: schema from data/schema.xsd beside the exe, rows from
    /// dataDir/data.xml (or data/seed.xml the first time), written back after each change.
    /// </summary>
    public class Store
    {
        public readonly string DataDir;

        public readonly DataSet Ds = new DataSet();

        public Store(string dataDir)
        {
            DataDir = dataDir;
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            Ds.ReadXmlSchema(Path.Combine(dir, "schema.xsd"));
            string file = Path.Combine(dataDir, "data.xml");
            Ds.ReadXml(File.Exists(file) ? file : Path.Combine(dir, "seed.xml"), XmlReadMode.IgnoreSchema);
            Ds.AcceptChanges();
        }

        public void Save()
        {
            Ds.AcceptChanges();
            Directory.CreateDirectory(DataDir);
            Ds.WriteXml(Path.Combine(DataDir, "data.xml"), XmlWriteMode.IgnoreSchema);
        }

        public DataTable Table(string name)
        {
            DataTable t = name == null ? null : Ds.Tables[name];
            if (t == null)
            {
                throw new Exception("未知表[" + name + "]");
            }
            return t;
        }

        /// <summary>
        /// A detached copy of the given rows, with the table's schema.
        /// </summary>
        public static DataTable Copy(DataTable t, DataRow[] rows)
        {
            DataTable c = t.Clone();
            foreach (DataRow r in rows)
            {
                c.ImportRow(r);
            }
            return c;
        }

        /// <summary>
        /// Selection sel_name: from the table name (first two columns) if there is one, else
        /// from sys_selection.
        /// </summary>
        public DataTable Sel(string selName)
        {
            DataTable s = new DataTable(selName);
            s.Columns.Add("item_code");
            s.Columns.Add("item_name");
            DataTable t = Ds.Tables[selName.Substring(4)];
            if (t != null)
            {
                foreach (DataRow r in t.Select())
                {
                    s.Rows.Add(r[0].ToString(), r[1].ToString());
                }
            }
            else
            {
                foreach (DataRow r in Table("sys_selection").Select())
                {
                    if (r["sel_name"].ToString() == selName)
                    {
                        s.Rows.Add(r["item_code"], r["item_name"]);
                    }
                }
            }
            return s;
        }
    }
}
