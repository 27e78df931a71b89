/*
 * Adds an export button to a list form that writes the queried main table to a spreadsheet file
 * through the FormExpExcel dialog, choosing columns by the visibility setting stored for that
 * table in the form's format data.
 */
using System;
using System.Windows.Forms;
using System.Data;

using Taldaria.Client;

using Taldaria.Misc;
namespace Taldaria.Waimai.Client.cust_form
{
    [Desc("导出excel")]
    public class TrFormExportExcel : Taldaria.Client.TrForm2
    {

        #region 其他功能
        /// <summary>
        /// 普通处理过程(与通讯无关)
        /// </summary>
        public override void procNormal()
        {
            // Only the export key is handled here; every other function falls through to the base
            // normal procedure.
            switch (CurrentFun)
            {
                case "export"://导出
                    doExport();
                    break;
                default://其他
                    base.procNormal();
                    break;
            }
        }


        private void doExport()
        {
            try
            {
                DataTable tb = (DataTable)BindingSrcs[MainTable].DataSource;
                // An empty result is refused with a message asking the user to query first, and
                // the catch below displays it.
                if (tb.Rows.Count == 0)
                    throw new Exception("请先查询，再导出");

                SaveFileDialog obj = new SaveFileDialog();
                obj.Filter = "excel file (*.xls;*.xlsx)|*.xls;*.xlsx|All files(*.*)|*.*";
                if (obj.ShowDialog() == DialogResult.OK)
                {
                    DataTable tbfmt = _dsFmt.Tables["tbinfo"];
                    // The tbinfo row for the main table supplies the visible setting that
                    // getFieldsTxt uses to pick column captions; a missing row fails the
                    // assertion, and its message is shown.
                    DataRow[] rs = tbfmt.Select("table='" + MainTable + "'");
                    Exp.assertTrue(rs.Length > 0, String.Format("找不到表名为[{0}]的记录", MainTable));
                    string visi = (string)rs[0]["visible"];
                    //导出Excel
                    FormExpExcel f = new FormExpExcel();
                    string[] colsTxt = getFieldsTxt(tb, visi);
                    f.Init(tb, colsTxt, obj.FileName);
                    f.ShowDialog();
                    f.Dispose();
                }
                obj.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

    }
}
