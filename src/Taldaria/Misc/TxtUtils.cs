using System;
using System.Text;

namespace Taldaria.Misc
{
    public class TxtUtils
    {
        /// <summary>
        /// Breaks each line wider than len columns; a CJK or full-width character takes two
        /// columns, as on a receipt printer. Picture lines "[IMG@...]" stay whole.
        /// </summary>
        public static string WrapText(string text, int len)
        {
            StringBuilder sb = new StringBuilder();
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (i > 0)
                {
                    sb.Append('\n');
                }
                if (line.TrimStart('\f').StartsWith("[IMG@"))
                {
                    sb.Append(line);
                    continue;
                }
                int w = 0;
                foreach (char c in line)
                {
                    int cw = c >= 0x2E80 ? 2 : (c < ' ' ? 0 : 1);
                    if (w + cw > len && w > 0)
                    {
                        sb.Append(Environment.NewLine);
                        w = 0;
                    }
                    sb.Append(c);
                    w += cw;
                }
            }
            return sb.ToString();
        }
    }
}
