/*
 * Turns bytes into lowercase hex, two digits each, so {0x0A, 0xFF} gives "0aff".
 */
using System.Text;

namespace Taldaria.Misc
{
    public class SecurityFuns
    {
        public static string toHexStr(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
