/*
 * Caller-ID port for boxes whose lines hold only the number.
 */
using System;
using System.Text.RegularExpressions;
using Taldaria.HardBridge;

namespace Taldaria.Device
{
    /// <summary>
    /// 来电显示盒：每行只有号码
    /// </summary>
    public class FixPhonePort : LinePort
    {
        private static readonly Regex DIGITS = new Regex(@"^\d+$");

        public FixPhonePort(string name, Action<PropChangeArgs> onPhone)
            : base(name, onPhone)
        {
        }

        protected override string getNumber(string line)
        {
            // Lines come here trimmed, so " 123 " passes as "123", while "123-4" or an empty line
            // is ignored.
            return DIGITS.IsMatch(line) ? line : null;
        }
    }
}
