/*
 * Starts the client: it sets up visual styles, logging and ClientConfig, then shows the login
 * dialog. Only if the login dialog returns OK does it run Init and then FormMain. Init sends
 * CLI_VERSION in a "system"/"cli_init" call and moves the "called", "sys_selection" and
 * "sys_user_tran" tables into ctx.SysDataSet. It then loads the sysInfo table into PropSysInfo,
 * where TrFormInit later reads opt_iomode, opt_deliver and is_admin.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.Device;

namespace Taldaria.Waimai.Client
{
    static class Program
    {
        public const string CLI_VERSION = "3.18";

        public const string PROG_NAME = "zalredor";


        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Exp.LOG = new Taldaria.Misc.TinyLog("client", Taldaria.Misc.Level.DEBUG);

                ClientConfig.DEFAULT.init();

                FormLogin fl = new FormLogin();
                DialogResult r = fl.ShowDialog();
                // Any result other than OK releases the dialog and config and exits without
                // contacting the server through Init.
                if (r != DialogResult.OK)
                {
                    fl.Dispose();
                    ClientConfig.DEFAULT.Dispose();
                    return;
                }
                fl.Dispose();

                // Init catches its own exceptions and can return early, so FormMain still opens
                // when that call fails.
                Init();
                Application.Run(new FormMain());
                ClientConfig.DEFAULT.Dispose();
                // Environment.Exit ends the whole process once the main form's message loop
                // returns, including any threads still running.
                System.Environment.Exit(0);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /**
         * 每次登录时候初始化必要数据
         */
        private static void Init()
        {
            try
            {
                TrPackage pk = new TrPackage("system", "cli_init");
                pk.addObject("version", CLI_VERSION);

                ClientCtx ctx = ClientCtx.DEFAULT;
                TrPackage result = ctx.CliComm.callTran(pk);

                System.Data.DataTable tbCalled = result.TranDataSet.Tables["called"];
                System.Data.DataTable tbSelection = result.TranDataSet.Tables["sys_selection"];
                System.Data.DataTable tbSet = result.TranDataSet.Tables["sys_user_tran"];
                // A refused version comes back with the message alone and none of the tables.
                if (tbCalled == null)
                {
                    MessageBox.Show(result.ErrorMsg, "提示");
                    return;
                }

                // A DataTable can belong to only one DataSet, so each table is removed from the
                // reply before being added to SysDataSet; adding it first would throw.
                result.TranDataSet.Tables.Remove(tbCalled);
                result.TranDataSet.Tables.Remove(tbSelection);
                result.TranDataSet.Tables.Remove(tbSet);

                ctx.SysDataSet.Tables.Add(tbCalled);
                ctx.SysDataSet.Tables.Add(tbSelection);
                ctx.SysDataSet.Tables.Add(tbSet);

                ctx.PropSysInfo.readFromTb(result.TranDataSet.Tables["sysInfo"]);

                // A non-empty ErrorMsg is also shown after a successful load, as a notice.
                if ((result.ErrorMsg != null) && (result.ErrorMsg.Length > 0))
                {
                    MessageBox.Show(result.ErrorMsg, "提示");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
