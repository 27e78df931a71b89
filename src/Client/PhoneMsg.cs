/*
 * Defines a message of type MSG_PHONE (1) on XHMsgBase that carries a PropChangeArgs in _args.
 */
using System.Windows.Forms;

using Taldaria.Misc;
using Taldaria.CustControls;
using Taldaria.Comm;
using Taldaria.Client;
using Taldaria.HardBridge;

namespace Taldaria.Waimai.Client
{
    public class PhoneMsg:XHMsgBase
    {
        public const int MSG_PHONE = 1;

        public PropChangeArgs _args;

        public PhoneMsg()
        {
            _msgType = MSG_PHONE;
        }
    }
}
