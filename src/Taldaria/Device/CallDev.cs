/*
 * A modem caller-ID port under the type that CallDevMng hands out as call devices.
 */
using System;
using Taldaria.HardBridge;

namespace Taldaria.Device
{
    /// <summary>
    /// TAPI 线路的替身：同名串口上的调制解调器
    /// </summary>
    public class CallDev : ModemPort
    {
        public CallDev(string name, Action<PropChangeArgs> onPhone)
            : base(name, onPhone)
        {
        }
    }
}
