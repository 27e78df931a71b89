using System.Windows.Forms;

namespace Taldaria.Client
{
    /// <summary>
    /// A screen shown in a tab of the main window.
    /// </summary>
    public class TrFormBase : UserControl
    {
        public string TranName { get; set; }

        public string TranCode { get; set; }

        public Form MainForm { get; set; }

        public virtual void ShowForm()
        {
        }

        public virtual void CloseForm()
        {
        }

        public virtual void ProcCommand(TrCommand cmd)
        {
        }
    }
}
