/*
 * Adds the child tables named in tbinfo to a list screen, each as a grid with its navigator on a
 * tab, and reloads every child grid whenever the main source's current row moves. When
 * bDefChildOut is TR_BOOL_TRUE, the main grid sits above the tabs in a horizontal split; otherwise
 * the main grid becomes the first tab, captioned with TranName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Taldaria.Misc;

namespace Taldaria.Client
{
    /// <summary>
    /// A list screen with child tables: the children of the current main row are shown
    /// below the list (bDefChildOut true) or on tabs beside it.
    /// </summary>
    public class TrForm3 : TrForm2
    {
        /// <summary>
        /// Being static, it sets the layout for every TrForm3 whose content is built after a
        /// change; any value other than TR_BOOL_TRUE gives the tab layout.
        /// </summary>
        public static TripleBool bDefChildOut = TripleBool.TR_BOOL_FALSE;

        protected Dictionary<string, TrGridChild> _childGrids = new Dictionary<string, TrGridChild>();

        protected override Control crtContent(Control mainGrid)
        {
            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            foreach (DataRow row in _dsFmt.Tables["tbinfo"].Rows)
            {
                if ("child".Equals(row["tbl_type"]))
                {
                    string table = (string)row["table"];
                    TrGridChild grid = new TrGridChild();
                    grid.Init(this, BindingSrcs[table], _dsFmt);
                    _childGrids[table] = grid;
                    TabPage page = new TabPage(table);
                    page.Controls.Add(grid.InnerGrid);
                    page.Controls.Add(grid.InnerNavigator);
                    tabs.TabPages.Add(page);
                }
            }
            // The handler is hooked only after the child grids are in _childGrids, so each
            // current-row change refreshes all of them.
            BindingSrcs[MainTable].CurrentChanged += new EventHandler(main_CurrentChanged);
            if (bDefChildOut == TripleBool.TR_BOOL_TRUE)
            {
                SplitContainer split = new SplitContainer();
                split.Dock = DockStyle.Fill;
                split.Orientation = Orientation.Horizontal;
                split.Panel1.Controls.Add(mainGrid);
                split.Panel2.Controls.Add(tabs);
                return split;
            }
            TabPage pageMain = new TabPage(TranName);
            pageMain.Controls.Add(mainGrid);
            // Inserted at index 0, the main list is the first tab, ahead of the children.
            tabs.TabPages.Insert(0, pageMain);
            return tabs;
        }

        private void main_CurrentChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (TrGridChild grid in _childGrids.Values)
                {
                    grid.refreshData();
                }
            }
            catch (Exception ex)
            {
                // A failed child query is only logged, so moving through the main list goes on; a
                // child whose call threw keeps its earlier rows.
                Exp.Log(ex.Message);
            }
        }
    }
}
