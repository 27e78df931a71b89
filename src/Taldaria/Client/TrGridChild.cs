using System.Data;
using System.Windows.Forms;
using Taldaria.Comm;

namespace Taldaria.Client
{
    /// <summary>
    /// The grid of a child table: it shows the rows of the main table's current row, asked
    /// for with query_child, under a navigator whose delete button is off unless a dialog
    /// allows it.
    /// </summary>
    public class TrGridChild : TrGrid
    {
        private TrForm2 _form;

        public BindingNavigator InnerNavigator { get; private set; }

        public void Init(TrForm2 form, TrBindingSrc src, DataSet fmt)
        {
            _form = form;
            base.Init(src, fmt);
            InnerNavigator = new BindingNavigator(src);
            InnerNavigator.Dock = DockStyle.Top;
            InnerNavigator.DeleteItem.Enabled = false;
        }

        public void refreshData()
        {
            DataTable tbChild = getTable(_src);
            TrBindingSrc master = _form.BindingSrcs[_form.MainTable];
            if (master.Current == null)
            {
                tbChild.Clear();
                tbChild.AcceptChanges();
                return;
            }
            DataRow row = ((DataRowView)master.Current).Row;
            DataTable tbMaster = row.Table.Clone();
            tbMaster.ImportRow(row);
            TrPackage pk = new TrPackage(_form.TranCode, "query_child");
            pk.TranDataSet.Tables.Add(tbMaster);
            TrPackage r = ClientCtx.DEFAULT.CliComm.callTran(pk);
            DataTable tb = r.TranDataSet.Tables[tbChild.TableName];
            tbChild.BeginLoadData();
            tbChild.Clear();
            if (tb != null)
            {
                tbChild.Merge(tb);
            }
            tbChild.AcceptChanges();
            tbChild.EndLoadData();
        }
    }
}
