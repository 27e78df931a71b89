/*
 * Caller-ID reader for modems: enables caller ID when a serial port opens and takes the digits
 * after "NMBR =".
 */
using System;
using System.Text.RegularExpressions;
using Taldaria.HardBridge;

namespace Taldaria.Device
{
    /// <summary>
    /// 调制解调器来电显示：行 "NMBR = 13800001111"
    /// </summary>
    public class ModemPort : LinePort
    {
        private static readonly Regex NMBR = new Regex(@"^NMBR\s*=\s*(\d+)");

        public ModemPort(string name, Action<PropChangeArgs> onPhone)
            : base(name, onPhone)
        {
        }

        protected override string InitCmd
        {
            // The trailing carriage return ends the AT command line.
            get { return "AT+VCID=1\r"; }
        }

        protected override string getNumber(string line)
        {
            Match m = NMBR.Match(line);
            // E.g. "NMBR=5551234" gives "5551234"; lines without that prefix give null.
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}
