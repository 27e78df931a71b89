using System.Data;
using Taldaria.Comm;
using Taldaria.Misc;

namespace Taldaria.Client
{
    /// <summary>
    /// What the client shares after login: the server connection, the system tables and the
    /// options of sysInfo.
    /// </summary>
    public class ClientCtx
    {
        public static readonly ClientCtx DEFAULT = new ClientCtx();

        public CliComm CliComm { get; set; }

        public DataSet SysDataSet { get; } = new DataSet("sys");

        public PropTb PropSysInfo { get; } = new PropTb();
    }
}
