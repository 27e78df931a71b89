/*
 * Port manager whose devices are CallDev modems; getDevice is getPort, and CurrCallingLoc is only
 * stored.
 */
namespace Taldaria.Device
{
    /// <summary>
    /// 代替 Windows TAPI（这里没有）：设备即同名串口上的调制解调器
    /// </summary>
    public class CallDevMng : PortMng<CallDev>
    {
        public static readonly CallDevMng DEFAULT = new CallDevMng();

        /// <summary>
        /// 拨号位置名，只保存
        /// </summary>
        public string CurrCallingLoc { get; set; }

        public CallDev getDevice(string name)
        {
            return getPort(name);
        }

        protected override CallDev newPort(string name)
        {
            // raise forwards each number to this manager's PhoneIn.
            return new CallDev(name, raise);
        }
    }
}
