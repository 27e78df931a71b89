/*
 * Static DataRow helpers: copying same-named columns between rows of different tables, and giving
 * a new row non-null starting values.
 */
using System;
using System.Data;

namespace Taldaria.Misc
{
    public class DataFuns
    {
        /// <summary>
        /// Copies the columns present by name in both rows.
        /// </summary>
        public static void USDataRowCopy(DataRow src, DataRow dst)
        {
            foreach (DataColumn c in src.Table.Columns)
            {
                if (dst.Table.Columns.Contains(c.ColumnName))
                {
                    // Columns only in src are skipped, and those only in dst keep their values.
                    dst[c.ColumnName] = src[c];
                }
            }
        }

        /// <summary>
        /// Fills the columns without a default value: "" for text, 0 for numbers, false, now.
        /// </summary>
        public static void InitDataRow(DataRow row)
        {
            foreach (DataColumn c in row.Table.Columns)
            {
                // Columns with a default already received it from NewRow, so only those defaulting
                // to DBNull are filled.
                if (c.AutoIncrement || c.DefaultValue != DBNull.Value)
                {
                    continue;
                }
                Type t = c.DataType;
                if (t == typeof(string))
                {
                    row[c] = "";
                }
                else if (t == typeof(bool))
                {
                    row[c] = false;
                }
                else if (t == typeof(DateTime))
                {
                    row[c] = DateTime.Now;
                }
                else if (t.IsPrimitive || t == typeof(decimal))
                {
                    // Convert.ChangeType turns the int 0 into the column's own type, e.g. 0L for
                    // long or 0.0 for double; columns of other types stay untouched.
                    row[c] = Convert.ChangeType(0, t);
                }
            }
        }
    }
}
