/*
 * Covers logo handling. A file uploaded and set as the opt_logo1 option is downloaded by FormLogo
 * into another working folder and then cleared on both server and client. The private GetLogoPath
 * refuses names that leave the logo folder. serverLogo reads the current logo names back from the
 * server for the asserts.
 */
using System;
using System.Data;
using System.IO;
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
    public class LogoTests
    {
        private static readonly MethodInfo getLogoPath = typeof(FormLogo).GetMethod("GetLogoPath", BindingFlags.NonPublic | BindingFlags.Static);

        public LogoTests(ServerFixture fx)
        {
        }

        private static string serverLogo(string slot)
        {
            TrPackage r = ClientCtx.DEFAULT.CliComm.callTran(new TrPackage("system", "get_logo_names"));
            PropTb logos = new PropTb();
            logos.readFromTb((DataTable)r.getObject("logos"));
            return logos[slot];
        }

        [Fact]
        public void UploadedLogoIsDownloadedIntoAFreshFolderAndCleared()
        {
            // A unique name keeps the upload from colliding with files left by other runs.
            string src = Path.Combine(Path.GetTempPath(), "logo-" + Guid.NewGuid().ToString("N") + ".png");
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            File.WriteAllBytes(src, png);
            string name = Path.GetFileName(src);
            ClientCtx.DEFAULT.CliComm.uploadFile("logo", src);
            TrPackage pk = new TrPackage("system", "set_option");
            pk.addObject("opt_code", "opt_logo1");
            pk.addObject("opt_value", name);
            ClientCtx.DEFAULT.CliComm.callTran(pk);
            Assert.Equal(name, serverLogo("opt_logo1"));

            // Another working folder, as a second client has.
            string work = Path.Combine(Path.GetTempPath(), "work-" + Guid.NewGuid().ToString("N"));
            // Pointing the private _workdir at an empty folder makes UpdateLogoFile download the
            // logo as a second client would; the old value is restored in finally.
            FieldInfo workdir = typeof(ClientConfig).GetField("_workdir", BindingFlags.NonPublic | BindingFlags.Instance);
            object old = workdir.GetValue(ClientConfig.DEFAULT);
            workdir.SetValue(ClientConfig.DEFAULT, work);
            try
            {
                FormLogo.UpdateLogoFile();
                Assert.Equal(png, File.ReadAllBytes(Path.Combine(work, "logos", name)));
                Assert.Equal(name, ClientCtx.DEFAULT.PropSysInfo["opt_logo1"]);

                // Arms the OK answer for the message box that logoClearClick is expected to show
                // before clearing.
                Dialogs.Answer(DialogResult.OK);
                Dialogs.Call(new FormLogo(), "logoClearClick", new PictureBox(), "opt_logo1");
                Assert.Equal("", serverLogo("opt_logo1"));
                Assert.Equal("", ClientCtx.DEFAULT.PropSysInfo["opt_logo1"]);
            }
            finally
            {
                workdir.SetValue(ClientConfig.DEFAULT, old);
                File.Delete(src);
                Directory.Delete(work, true);
            }
        }

        [Fact]
        public void LogoPathMustStayInTheLogoFolder()
        {
            string dir = Path.GetTempPath() + "logos";
            Assert.Equal(Path.Combine(dir, "a.png"), getLogoPath.Invoke(null, new object[] { dir, "a.png" }));
            foreach (string bad in new[] { "../x.png", "..\\logos2\\x.png" })
            {
                // Invoking by reflection wraps the thrown exception in TargetInvocationException,
                // so the message is read from InnerException. The bad names escape the folder
                // through .. with either separator, one of them into a sibling folder whose name
                // starts with logos.
                TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => getLogoPath.Invoke(null, new object[] { dir, bad }));
                Assert.Equal("LOGO文件名无效", e.InnerException.Message);
            }
        }
    }
}
