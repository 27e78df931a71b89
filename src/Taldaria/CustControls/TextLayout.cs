/*
 * Positions controls on a grid whose column width, row height and gap are scaled to the screen
 * once, at construction. The shorter LayoutCtrl overloads all call the seven-argument one, with
 * height 1 and zero offsets as defaults.
 */
using System.Windows.Forms;

namespace Taldaria.CustControls
{
    /// <summary>
    /// Places controls on a grid of text cells (sizes at 96 DPI, scaled to the screen).
    /// </summary>
    public class TextLayout
    {
        private readonly int _colWidth;
        private readonly int _rowHeight;
        private readonly int _gap;

        public TextLayout(int colWidth, int rowHeight, int gap)
        {
            _colWidth = HdpiInf.DEFAULT.ScaleX(colWidth);
            _rowHeight = HdpiInf.DEFAULT.ScaleY(rowHeight);
            _gap = HdpiInf.DEFAULT.ScaleY(gap);
        }

        public void LayoutCtrl(Control ctrl, int row, int col, int width)
        {
            LayoutCtrl(ctrl, row, col, width, 1, 0, 0);
        }

        public void LayoutCtrl(Control ctrl, int row, int col, int width, int height)
        {
            LayoutCtrl(ctrl, row, col, width, height, 0, 0);
        }

        public void LayoutCtrl(Control ctrl, int row, int col, int width, int dx, int dy)
        {
            LayoutCtrl(ctrl, row, col, width, 1, dx, dy);
        }

        // height 为行数，dx、dy 为像素偏移
        public void LayoutCtrl(Control ctrl, int row, int col, int width, int height, int dx, int dy)
        {
            // Cell offsets use the scaled cell size, while dx and dy are scaled on their own; e.g.
            // at 96 DPI, col 3, column width 10 and dx 2 give Left 32.
            ctrl.Left = col * _colWidth + HdpiInf.DEFAULT.ScaleX(dx);
            ctrl.Top = row * _rowHeight + HdpiInf.DEFAULT.ScaleY(dy);
            ctrl.Width = width * _colWidth;
            // The gap is taken off the height so stacked rows don't touch; calcHeight leaves it
            // in.
            ctrl.Height = height * _rowHeight - _gap;
        }

        public int calcHeight(int rows)
        {
            return rows * _rowHeight;
        }
    }
}
