/*
 * Drives the setup page's option controls and checks where each change lands: server-side options
 * read back through cli_init, or the local ClientConfig and TrForm3's default.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Waimai.Client;
using Xunit;

namespace Client.Tests
{
    [Collection("server")]
    public class SetupPageTests
    {
        public SetupPageTests(ServerFixture fx)
        {
        }

        private static string serverOption(string code)
        {
            // A fresh cli_init call each time, so the value reflects what the handler just saved;
            // a code not in sysInfo gives null.
            TrPackage r = ClientCtx.DEFAULT.CliComm.callTran(new TrPackage("system", "cli_init"));
            foreach (DataRow row in r.TranDataSet.Tables["sysInfo"].Rows)
            {
                if (row["opt_code"].Equals(code))
                {
                    return row["opt_value"].ToString();
                }
            }
            return null;
        }

        [Fact]
        public void OptionHandlersStoreTheirValues()
        {
            FormMain main = new FormMain();
            TrFormInit page = new TrFormInit();
            page.MainForm = main;
            page.ShowForm();

            Priv.Get<RadioButton>(page, "_radioEatFirst").Checked = true;
            Assert.Equal("2", serverOption("opt_iomode"));

            CheckBox deliver = Priv.Get<CheckBox>(page, "_chkDeliver");
            // Answer presets the reply to the next confirmation; with Cancel the handler undoes
            // the tick and leaves the option false.
            Dialogs.Answer(DialogResult.Cancel);
            deliver.Checked = true;
            Assert.False(deliver.Checked);
            Assert.Equal("false", serverOption("opt_deliver"));
            // Confirmed, the option is saved as true and the page enables its deliver button.
            Dialogs.Answer(DialogResult.OK);
            deliver.Checked = true;
            Assert.Equal("true", serverOption("opt_deliver"));
            Assert.True(Priv.Get<Button>(page, "_btnDeliver").Enabled);

            Priv.Get<CheckBox>(page, "_chkNoNext").Checked = true;
            Assert.Equal("false", ClientConfig.DEFAULT.getConfig(ClientConfig.CFG_SHOW_INIT_FORM));
            Priv.Get<CheckBox>(page, "_chkGridOut").Checked = true;
            Assert.Equal("true", ClientConfig.DEFAULT.getConfig(ClientConfig.CFG_LINES_GRID_OUT));
            Assert.Equal(TripleBool.TR_BOOL_TRUE, TrForm3.bDefChildOut);
        }
    }
}
