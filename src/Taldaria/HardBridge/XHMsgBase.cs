/*
 * Message base class exposing a read-only type code that subclasses set.
 */
namespace Taldaria.HardBridge
{
    /// <summary>
    /// 硬件消息基类，子类在构造时设定消息类型
    /// </summary>
    public class XHMsgBase
    {
        protected int _msgType;

        public int MsgType
        {
            get { return _msgType; }
        }
    }
}
