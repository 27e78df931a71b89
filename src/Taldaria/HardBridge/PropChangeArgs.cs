/*
 * Event data holding a caller's number and where it came from, both set only in the constructor.
 */
using System;

namespace Taldaria.HardBridge
{
    /// <summary>
    /// 来电参数：来电号码和来源（端口、设备名或手机端 "地址:端口"）
    /// </summary>
    public class PropChangeArgs : EventArgs
    {
        public PropChangeArgs(string phone, string line)
        {
            Phone = phone;
            Line = line;
        }

        public string Phone { get; private set; }

        public string Line { get; private set; }
    }
}
