using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Taldaria.Client
{
    /// <summary>
    /// The tool bar of a transaction form, a button for each row of the format's funs table.
    /// </summary>
    public class TrToolBar : ToolStrip
    {
        private readonly Dictionary<string, TrCommand> _commands = new Dictionary<string, TrCommand>();

        public void Init(TrFormBase form, DataTable funs)
        {
            foreach (DataRow row in funs.Rows)
            {
                TrCommand cmd = new TrCommand(form, (string)row["fun_code"], (string)row["fun_type"]);
                cmd.crtButton((string)row["fun_name"]);
                _commands[cmd.FunCode] = cmd;
                Items.Add(cmd.Button);
            }
        }

        public TrCommand getCommand(string code)
        {
            return _commands[code];
        }
    }
}
