/*
 * Manages four logo slots, each a picture box plus an option key opt_logo1 to opt_logo4. On load,
 * UpdateLogoFile asks the server for the current logo names, copies them into the shared
 * ClientCtx.DEFAULT.PropSysInfo and downloads any missing file into WorkDir\logos; the form then
 * shows whichever files exist. Changing a slot picks a file, checks its size, previews it, copies
 * it locally under its MD5 name, uploads it, and stores that name on the server and in
 * PropSysInfo. Clearing blanks the picture and sets the option to empty. Every file name goes
 * through GetLogoPath, and errors are shown in message boxes rather than thrown to callers.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.Comm;
using Taldaria.Misc;
using System.IO;
using System.Security.Cryptography;


namespace Taldaria.Waimai.Client
{
    public partial class FormLogo : Form
    {

        /// <summary>
        /// Upper bound in bytes on a chosen logo file: 1024 * 1024 = 1,048,576, so a file of
        /// 1,048,577 bytes is rejected by UpdateLogo.
        /// </summary>
        public const int MAX_LOGO_LEN = 1024 * 1024;

        public FormLogo()
        {
            InitializeComponent();
        }

        //下载并更新本地LOGO文件
        public static void UpdateLogoFile()
        {
            // The outer try covers the name query. Each slot's download has its own try, so one
            // failed download still lets the remaining slots be fetched.
            try
            {
                TrPackage tr = new TrPackage("system", "get_logo_names");
                // callTran returns the reply package, whose "logos" table PropTb.readFromTb turns
                // into name and value pairs.
                TrPackage r = ClientCtx.DEFAULT.CliComm.callTran(tr);

                DataTable dt = (DataTable)r.getObject("logos");

                PropTb logos = new PropTb();
                logos.readFromTb(dt);


                // The names are cached before any download, so FormLogo_Load, ViewLogo and
                // logoClearClick see the server's names even when a download fails.
                ClientCtx.DEFAULT.PropSysInfo["opt_logo1"] = logos["opt_logo1"];
                ClientCtx.DEFAULT.PropSysInfo["opt_logo2"] = logos["opt_logo2"];
                ClientCtx.DEFAULT.PropSysInfo["opt_logo3"] = logos["opt_logo3"];
                ClientCtx.DEFAULT.PropSysInfo["opt_logo4"] = logos["opt_logo4"];

                // The same folder string is built again in FormLogo_Load, logoUpdClick, UpdateLogo
                // and ViewLogo, so all of them must stay in agreement.
                string logodir = ClientConfig.DEFAULT.WorkDir + "\\logos";
                if (!Directory.Exists(logodir))
                {
                    Directory.CreateDirectory(logodir);
                }
                try
                {
                    // An empty name means the slot has no logo, so nothing is fetched.
                    if (logos["opt_logo1"].Length > 0)
                    {
                        // The server-supplied name goes through GetLogoPath first, so a name that
                        // resolves outside the logos folder throws before any file is written.
                        string f = GetLogoPath(logodir, logos["opt_logo1"]);
                        // An existing file with the same name is kept and not fetched again. Names
                        // written by UpdateLogo come from the file's MD5, so a changed image
                        // arrives under a new name.
                        if (!File.Exists(f))
                        {
                            ClientCtx.DEFAULT.CliComm.downloadFile("logo", logos["opt_logo1"], f);
                        }
                    }
                }catch(Exception e)
                {
                    MessageBox.Show(e.Message);
                }

                try
                {
                    if (logos["opt_logo2"].Length > 0)
                    {
                        string f = GetLogoPath(logodir, logos["opt_logo2"]);
                        if (!File.Exists(f))
                        {
                            ClientCtx.DEFAULT.CliComm.downloadFile("logo", logos["opt_logo2"], f);
                        }
                    }
                }catch(Exception e)
                {
                    MessageBox.Show(e.Message);
                }

                try
                {
                    if (logos["opt_logo3"].Length > 0)
                    {
                        string f = GetLogoPath(logodir, logos["opt_logo3"]);
                        if (!File.Exists(f))
                        {
                            ClientCtx.DEFAULT.CliComm.downloadFile("logo", logos["opt_logo3"], f);
                        }
                    }
                }catch(Exception e)
                {
                    MessageBox.Show(e.Message);
                }

                try
                {
                    if (logos["opt_logo4"].Length > 0)
                    {
                        string f = GetLogoPath(logodir, logos["opt_logo4"]);
                        if (!File.Exists(f))
                        {
                            ClientCtx.DEFAULT.CliComm.downloadFile("logo", logos["opt_logo4"], f);
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }

        //取得LOGO目录下指定文件的完整路径
        private static string GetLogoPath(string logodir, string name)
        {
            // The trailing separator keeps a sibling folder such as "logos2" from passing the
            // prefix test. The comparison ignores case because Windows paths do.
            string basePath = Path.GetFullPath(logodir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // For example, name "a.png" resolves inside the logos folder and is returned. A name
            // of "..\b.png" resolves to the folder's parent, fails the prefix test and throws Exp.
            string full = Path.GetFullPath(logodir + "\\" + name);
            if (!full.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exp("LOGO文件名无效");
            }
            return full;
        }

        //程序起动初始化
        private void FormLogo_Load(object sender, EventArgs e)
        {
            // One try covers all four slots, so an exception in one slot stops every slot after it
            // from loading.
            try
            {

                // Runs first so that PropSysInfo and the local files match the server before the
                // pictures are filled.
                UpdateLogoFile();

                /**
                 * 更新本地文件到最新
                 */

                PropTb logos = ClientCtx.DEFAULT.PropSysInfo;

                string logodir = ClientConfig.DEFAULT.WorkDir + "\\logos";
                string f = logos["opt_logo1"];
                // For an empty name GetLogoPath is skipped, and the Length check below keeps that
                // slot's picture empty.
                string fullf = f.Length > 0 ? GetLogoPath(logodir, f) : logodir + "\\" + f;

                //初始加载控件文件
                if (f.Length > 0 && File.Exists(fullf))
                {
                    picLogo1.Load(fullf);
                }

                f = logos["opt_logo2"];
                fullf = f.Length > 0 ? GetLogoPath(logodir, f) : logodir + "\\" + f;

                //初始加载控件文件
                if (f.Length > 0 && File.Exists(fullf))
                {
                    picLogo2.Load(fullf);
                }

                f = logos["opt_logo3"];
                fullf = f.Length > 0 ? GetLogoPath(logodir, f) : logodir + "\\" + f;

                //初始加载控件文件
                if (f.Length > 0 && File.Exists(fullf))
                {
                    picLogo3.Load(fullf);
                }

                f = logos["opt_logo4"];
                fullf = f.Length > 0 ? GetLogoPath(logodir, f) : logodir + "\\" + f;

                //初始加载控件文件
                if (f.Length > 0 && File.Exists(fullf))
                {
                    picLogo4.Load(fullf);
                }

            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        //修改LOGO图片
        private void logoUpdClick(PictureBox picbox,string optname)
        {
            // Steps run in this order: local copy, display, upload, set_option, then the cache. If
            // the upload or the server call throws, PropSysInfo keeps the old name even though the
            // picture box already shows the new image.
            try
            {
                /**
                 * 1）选择图片
                 * 2）上传LOGO文件
                 * 3）更新LOGO选项
                 * 
                 **/

                string f = UpdateLogo();
                // Null covers both a cancelled dialog and an error that UpdateLogo has already
                // shown.
                if (f == null)
                {
                    return;
                }

                //控件加载
                string fullf = GetLogoPath(ClientConfig.DEFAULT.WorkDir + "\\logos", f);
                // UpdateLogo returns only the file name, so the full path is rebuilt here through
                // the same folder check.
                picbox.Load(fullf);

                // The hash-named local copy is uploaded, and the option is then set to that same
                // name.
                ClientCtx.DEFAULT.CliComm.uploadFile("logo", fullf);

                // The set_option transaction stores opt_value under the option key given in
                // opt_code.
                TrPackage tr = new TrPackage("system", "set_option");

                tr.addObject("opt_code", optname);
                tr.addObject("opt_value", f);

                ClientCtx.DEFAULT.CliComm.callTran(tr);
                ClientCtx.DEFAULT.PropSysInfo[optname] = f;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }

        //选择LOGO文件名
        private string UpdateLogo()
        {
            try
            {
                /**
                 * 1)打开选择文件窗口
                 * 
                 * 2)如果取消.直接退出
                 * 
                 * 3)检查文件的大小.如果太大就报错
                 * 
                 * 4)弹出预览窗口.如果取消.直接退出
                 * 
                 * 5)计算文件的MD5
                 * 
                 * 6)拷贝文件到指定目录
                 * 
                 * 7)生成相对地址.返回
                 * 
                 */

                OpenFileDialog sd = new OpenFileDialog();
                DialogResult r = sd.ShowDialog();
                if (r != DialogResult.OK)
                {
                    return null;
                }

                FileInfo fi = new FileInfo(sd.FileName);
                // The size is checked before the preview, so an oversized file never opens the
                // preview window.
                if (fi.Length > MAX_LOGO_LEN)
                {
                    throw new Exp("LOGO文件不能大于1M");
                }

                FormLogoPreview fp = new FormLogoPreview();
                fp.LoadImg(sd.FileName);
                DialogResult pr = fp.ShowDialog();
                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here. Its result was already read into pr.
                fp.Dispose();
                if (pr != DialogResult.OK)
                {
                    return null;
                }

                string md5 = getFileMd5(sd.FileName);
                string ext = Path.GetExtension(sd.FileName);
                // The hash hex string followed by the original extension, for example "<hash>" +
                // ".png". Picking the same image twice yields the same name.
                string md5ext = md5 + ext;

                string logodir = ClientConfig.DEFAULT.WorkDir + "\\logos";
                string destf = logodir + "\\" + md5ext;

                // Copying a file onto itself would throw, so picking the file that is already in
                // the logos folder stops here with a message of its own.
                if (destf.Equals(sd.FileName))
                {
                    throw new Exp("源目标文件相同");
                }

                IOUtils.AssertDir(logodir);
                // Overwrite is true so that picking the same image again replaces the existing
                // copy of that name.
                File.Copy(sd.FileName, destf, true);

                return md5ext;
            }
            catch(Exception e)
            {
                // Errors are shown here and turned into null, so logoUpdClick treats them like a
                // cancel.
                MessageBox.Show(e.Message);
                return null;
            }
        }

        //计算文件的MD5值
        private string getFileMd5(string filename)
        {
            FileStream f = new FileStream(filename, FileMode.Open, FileAccess.Read);

            MD5 xmd5 = MD5.Create();

            byte[] buff = new byte[4096];
            // Reads in 4096-byte blocks so the whole file never sits in memory. A 10,000-byte file
            // gives blocks of 4096, 4096 and 1808 bytes, then Read returns 0.
            int r = f.Read(buff, 0, 4096);

            while (r > 0)
            {
                xmd5.TransformBlock(buff, 0, r, null, 0);

                r = f.Read(buff, 0, 4096);
            }
            // A zero-length final block ends the hash after the loop, and only then is Hash
            // available.
            xmd5.TransformFinalBlock(buff, 0, 0);
            f.Close();

            return SecurityFuns.toHexStr(xmd5.Hash);

        }

        /// <summary>
        /// The update, clear and double-click handlers differ only in the picture box and option
        /// key they pass. Each pair must match, such as picLogo3 with opt_logo3, whatever group box
        /// holds it.
        /// </summary>
        private void btnLogo1Upd_Click(object sender, EventArgs e)
        {
            logoUpdClick(picLogo1, "opt_logo1");
        }

        private void btnLogo3Upd_Click(object sender, EventArgs e)
        {
            logoUpdClick(picLogo3, "opt_logo3");
        }

        private void btnLogo2Upd_Click(object sender, EventArgs e)
        {
            logoUpdClick(picLogo2, "opt_logo2");
        }

        private void btnLogo4upd_Click(object sender, EventArgs e)
        {
            logoUpdClick(picLogo4, "opt_logo4");
        }

        //预览指定LOGO
        private void ViewLogo(string logo)
        {
            try
            {
                // Only a slot with a cached name is previewed, and a null or empty name shows
                // nothing.
                if (!string.IsNullOrEmpty(ClientCtx.DEFAULT.PropSysInfo[logo]))
                {
                    PropTb logos = ClientCtx.DEFAULT.PropSysInfo;

                    string logodir = ClientConfig.DEFAULT.WorkDir + "\\logos";
                    string f = logos[logo];
                    // The preview uses the file in the logos folder, so it shows whatever
                    // UpdateLogoFile or UpdateLogo last placed there.
                    string fullf = GetLogoPath(logodir, f);

                    FormLogoPreview frm = new FormLogoPreview();
                    frm.LoadImg(fullf);
                    frm.ShowDialog();
                    frm.Dispose();
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        private void picLogo1_DoubleClick(object sender, EventArgs e)
        {
            ViewLogo("opt_logo1");
        }

        private void picLogo2_DoubleClick(object sender, EventArgs e)
        {
            ViewLogo("opt_logo2");
        }

        private void picLogo3_DoubleClick(object sender, EventArgs e)
        {
            ViewLogo("opt_logo3");
        }

        private void picLogo4_DoubleClick(object sender, EventArgs e)
        {
            ViewLogo("opt_logo4");
        }

        //清除指定LOGO
        private void logoClearClick(PictureBox picbox, string optname)
        {
            try
            {
                // A slot that is already empty returns without asking for confirmation.
                if (ClientCtx.DEFAULT.PropSysInfo[optname] == string.Empty)
                {
                    return;
                }

                if (MessageBox.Show("确定清除LOGO吗？", "确认", MessageBoxButtons.OKCancel) != DialogResult.OK)
                {
                    return;
                }

                // Only the picture and the option are cleared; the file in the logos folder is
                // left in place.
                picbox.Image = null;

                TrPackage tr = new TrPackage("system", "set_option");

                tr.addObject("opt_code", optname);
                tr.addObject("opt_value", string.Empty);

                ClientCtx.DEFAULT.CliComm.callTran(tr);
                // The cache is updated only after the server call returns, so a failed call leaves
                // the old name cached while the picture is already blank.
                ClientCtx.DEFAULT.PropSysInfo[optname] = string.Empty;
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }

        private void btnLogo1Clr_Click(object sender, EventArgs e)
        {
            logoClearClick(picLogo1, "opt_logo1");
        }

        private void btnLogo2Clr_Click(object sender, EventArgs e)
        {
            logoClearClick(picLogo2, "opt_logo2");
        }

        private void btnLogo3Clr_Click(object sender, EventArgs e)
        {
            logoClearClick(picLogo3, "opt_logo3");
        }

        private void btnLogo4Clr_Click(object sender, EventArgs e)
        {
            logoClearClick(picLogo4, "opt_logo4");
        }




    }
}
