/*
 * Checks login against the shared server. A wrong password is refused with the server's message,
 * and admin gets a working connection. The private Program.Init either fills ClientCtx from
 * cli_init or shows the server's refusal in a message window.
 */
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
using Taldaria.Waimai.Client;
using Xunit;

namespace Client.Tests
{
    [Collection("server")]
    public class LoginTests
    {
        private readonly ServerFixture _fx;

        public LoginTests(ServerFixture fx)
        {
            _fx = fx;
        }

        [Fact]
        public void WrongPasswordIsRefusedAndAdminLogsIn()
        {
            Exp e = Assert.Throws<Exp>(() => _fx.Login("admin", "bad"));
            Assert.Equal("用户名或密码错误", e.Message);
            TrPackage r = _fx.Login("admin", "admin").callTran(new TrPackage("system", "cli_init"));
            Assert.True(r.TranDataSet.Tables["sys_user_tran"].Rows.Count > 0);
        }

        [Fact]
        public void ProgramInitFillsTheContextOrShowsTheServersRefusal()
        {
            DataSet sys = ClientCtx.DEFAULT.SysDataSet;
            Assert.NotNull(sys.Tables["called"]);
            Assert.NotNull(sys.Tables["sys_selection"]);
            Assert.Equal("true", ClientCtx.DEFAULT.PropSysInfo["is_admin"]);

            // A refused version comes back with its message and no tables; the message is shown.
            var handlers = _fx.Server.Handlers;
            var cliInit = handlers["system/cli_init"];
            // The cli_init handler is swapped for one that only sets an error message, and the
            // finally block restores it so other tests in the collection see the real handler.
            handlers["system/cli_init"] = (ses, req, rep) => rep.ErrorMsg = "版本过低";
            string caption = null;
            // This is armed before Init because Init blocks in the modal message window; the
            // helper records its caption and closes it with OK.
            Dialogs.OnNext<Form>(f =>
            {
                caption = f.Text;
                f.DialogResult = DialogResult.OK;
            });
            try
            {
                typeof(FormMain).Assembly.GetType("Taldaria.Waimai.Client.Program").GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                handlers["system/cli_init"] = cliInit;
            }
            Assert.Equal("提示", caption);
        }
    }
}
