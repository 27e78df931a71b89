using System.Data;
using System.Windows.Forms;
using Taldaria.Client;
using Taldaria.Misc;

namespace Taldaria.Waimai.Client
{
    /// <summary>
    /// 送餐清单打印格式编辑。
    /// </summary>
    public static class FormLstPrtFormat
    {
        public static void PrtSetup(string name)
        {
            DataTable tbFormat = TextPrint.getTableFmt(name + ".fmt");
            DataTable tbDef = TextPrint.getTableFmt(name + ".fmt.def");
            DataTable dt1 = ModelCashe.DEFAULT.newTable("out_order_prt");
            DataTable dt2 = ModelCashe.DEFAULT.newTable("outo_item");

            using (FormPrtFormat form = new FormPrtFormat())
            {
                form.Init(tbFormat, tbDef, dt1, dt2);
                form.Text = "送餐清单打印格式";
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowDialog();
                if (form.ReturnCode.Equals("ok"))
                {
                    TextPrint.saveFormat(form.TbFormat);
                }
            }
        }
    }
}
