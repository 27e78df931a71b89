using System.Data;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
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
        public void ProgramInitFillsTheContext()
        {
            DataSet sys = ClientCtx.DEFAULT.SysDataSet;
            Assert.NotNull(sys.Tables["called"]);
            Assert.NotNull(sys.Tables["sys_selection"]);
            Assert.Equal("true", ClientCtx.DEFAULT.PropSysInfo["is_admin"]);
        }
    }
}
