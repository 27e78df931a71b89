/*
 * Holds string properties by name in a dictionary; the indexer reads a missing name or a stored
 * null as "", and readFromTb loads DataTable rows on top of what is already held.
 */
using System.Collections.Generic;
using System.Data;

namespace Taldaria.Misc
{
    /// <summary>
    /// Name/value properties; a missing name reads as "".
    /// </summary>
    public class PropTb
    {
        private readonly Dictionary<string, string> _props = new Dictionary<string, string>();

        public string this[string name]
        {
            get
            {
                string v;
                return _props.TryGetValue(name, out v) && v != null ? v : "";
            }
            set
            {
                _props[name] = value;
            }
        }

        // 每行：第 0 列为名称，第 1 列为值
        public void readFromTb(DataTable tb)
        {
            foreach (DataRow r in tb.Rows)
            {
                // A repeated name keeps the value of its last row.
                _props[r[0].ToString()] = r[1].ToString();
            }
        }
    }
}
