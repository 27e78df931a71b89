/*
 * Writes print formats as plain text to the writer given at construction. getTableFmt loads a
 * format table from XML in the fmt folder beside the executable, and saveFormat writes one back.
 * PrintFmt prints the rows of one section through printSection, which splits each row into lines
 * and has replace fill each {field} from a Hashtable or from a DataRow plus an extra dictionary.
 * nextPage writes a form feed, and Close flushes and closes the writer, so the instance cannot
 * print afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Taldaria.CustControls;

namespace Taldaria.Misc
{
    /// <summary>
    /// Writes print formats as text. A format is a table (fmt_name, fmt_cont); the rows of a
    /// section (head, body, tail, main) hold its lines, in which {field} is replaced by a value.
    /// </summary>
    public class TextPrint
    {
        private readonly TextWriter _wtr;

        public TextPrint(TextWriter wtr)
        {
            _wtr = wtr;
        }

        private static string fmtDir()
        {
            return Path.Combine(CtrlUtils.getExecPath(), "fmt");
        }

        /// <summary>
        /// Reads fmt/&lt;file&gt; beside the exe, or fmt/&lt;file&gt;.def when it is absent.
        /// The table is named after the file without ".def".
        /// </summary>
        public static DataTable getTableFmt(string file)
        {
            string path = Path.Combine(fmtDir(), file);
            // A missing fmt/x makes the path fmt/x.def, so a file saved as x takes precedence over
            // x.def.
            if (!File.Exists(path))
            {
                path += ".def";
            }
            Exp.assertTrue(File.Exists(path), "找不到打印格式文件：" + file);
            DataSet ds = new DataSet();
            ds.ReadXml(path);
            Exp.assertTrue(ds.Tables.Count > 0, "打印格式文件为空：" + file);
            DataTable tb = ds.Tables[0];
            // The table is detached from its DataSet so the caller can add it to another; a table
            // still owned by one DataSet cannot join a second.
            ds.Tables.Remove(tb);
            // Passing "x.def" names the table x, so saveFormat writes it as fmt/x, which is then
            // loaded first.
            tb.TableName = file.EndsWith(".def") ? file.Substring(0, file.Length - 4) : file;
            return tb;
        }

        public static void saveFormat(DataTable tb)
        {
            IOUtils.AssertDir(fmtDir());
            tb.WriteXml(Path.Combine(fmtDir(), tb.TableName), XmlWriteMode.WriteSchema);
        }

        public void PrintFmt(DataTable fmt, string section, Hashtable values)
        {
            printSection(fmt, section, delegate(string f)
            {
                return values.ContainsKey(f) ? toText(values[f]) : "";
            });
        }

        public void PrintFmt(DataTable fmt, string section, DataRow row, Dictionary<string, string> ext)
        {
            printSection(fmt, section, delegate(string f)
            {
                // A column of the row beats an ext entry of the same name; a field found in
                // neither prints as empty.
                if (row.Table.Columns.Contains(f))
                {
                    return toText(row[f]);
                }
                return ext.ContainsKey(f) ? ext[f] : "";
            });
        }

        public void nextPage()
        {
            _wtr.Write("\f");
        }

        public void Close()
        {
            _wtr.Flush();
            _wtr.Close();
        }

        private static string toText(object v)
        {
            if (v is DateTime)
            {
                // Dates print to the minute; DBNull prints as "" through its ToString.
                return ((DateTime)v).ToString("yyyy-MM-dd HH:mm");
            }
            return v == null ? "" : v.ToString();
        }

        private void printSection(DataTable fmt, string section, Func<string, string> value)
        {
            foreach (DataRow r in fmt.Rows)
            {
                if (!section.Equals(r["fmt_name"].ToString()))
                {
                    continue;
                }
                // CR is stripped so that CRLF and LF text split alike. One empty piece after a
                // final newline is dropped, so "a\nb\n" prints two lines, "a\n\n" prints a and
                // then a blank line, and "" prints nothing.
                string[] lines = r["fmt_cont"].ToString().Replace("\r", "").Split('\n');
                int n = lines.Length;
                if (n > 0 && lines[n - 1].Length == 0)
                {
                    n--;
                }
                for (int i = 0; i < n; i++)
                {
                    _wtr.WriteLine(replace(lines[i], value));
                }
            }
        }

        // 把 {字段} 换成字段值，未知字段为空
        private static string replace(string line, Func<string, string> value)
        {
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            while (true)
            {
                // A '{' with no later '}' stops substitution and the rest is copied as is, so
                // "x{a}y{b" with a=1 gives "x1y{b".
                int b = line.IndexOf('{', pos);
                int e = b < 0 ? -1 : line.IndexOf('}', b + 1);
                if (e < 0)
                {
                    sb.Append(line, pos, line.Length - pos);
                    return sb.ToString();
                }
                sb.Append(line, pos, b - pos);
                // Braces do not nest, so "{a{b}" asks for the field "a{b".
                sb.Append(value(line.Substring(b + 1, e - b - 1)));
                pos = e + 1;
            }
        }
    }
}
