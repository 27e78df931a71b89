using System;
using System.Windows.Forms;

namespace Taldaria.Client
{
    /// <summary>
    /// One function of a transaction: its code, its type (which proc* handles it) and its
    /// tool-bar button.
    /// </summary>
    public class TrCommand
    {
        private readonly TrFormBase _form;

        public string FunCode { get; private set; }

        public string FunType { get; private set; }

        public ToolStripButton Button { get; private set; }

        public TrCommand(TrFormBase form, string funCode, string funType)
        {
            _form = form;
            FunCode = funCode;
            FunType = funType;
        }

        internal void crtButton(string text)
        {
            Button = new ToolStripButton(text);
            Button.Click += new EventHandler(Button_Click);
        }

        private void Button_Click(object sender, EventArgs e)
        {
            _form.ProcCommand(this);
        }
    }
}
