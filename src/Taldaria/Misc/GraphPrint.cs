/*
 * Prints text through PrintDocument. setPrtText splits the text into a line list, with a
 * page-marker entry wherever '\f' occurs. Each PrintPage call draws from the shared position _pos
 * until the page is full or a marker is met, and sets HasMorePages so printing continues from
 * there. OnBeginPrint resets _pos, so the same text can be printed again, and Init must run first
 * to set the printer, font and extra line spacing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;

namespace Taldaria.Misc
{
    /// <summary>
    /// Prints text lines with one font on a Windows printer. A line "[IMG@file]" is a picture,
    /// "\f" starts a new page.
    /// </summary>
    public class GraphPrint : PrintDocument
    {
        /// <summary>
        /// Text lines never equal this, because setPrtText splits every '\f' out of them.
        /// </summary>
        private const string PAGE = "\f";

        private Font _font;
        private float _lineDist;
        private List<string> _lines = new List<string>();
        private int _pos;

        public void Init(string printer, Font font, float lineDist)
        {
            PrinterSettings.PrinterName = printer;
            _font = font;
            _lineDist = lineDist;
        }

        public void setPrtText(string text)
        {
            _lines = new List<string>();
            // Carriage returns are dropped so CRLF and LF text split alike.
            foreach (string line in text.Replace("\r", "").Split('\n'))
            {
                string[] parts = line.Split('\f');
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i > 0)
                    {
                        _lines.Add(PAGE);
                    }
                    // Empty pieces around a '\f' are dropped, but a line without '\f' is kept even
                    // when empty, so blank lines still print; e.g. "a\fb" gives "a", PAGE, "b",
                    // and "\f" alone gives only PAGE.
                    if (parts.Length == 1 || parts[i].Length > 0)
                    {
                        _lines.Add(parts[i]);
                    }
                }
            }
        }

        public void PrintText(string text)
        {
            setPrtText(text);
            Print();
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            _pos = 0;
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            Graphics g = e.Graphics;
            // 以磅为单位，文字画成路径：Mono 的 DrawString 不随页面单位换算
            g.PageUnit = GraphicsUnit.Point;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Margins are in hundredths of an inch; times 0.72 gives points, e.g. 100 becomes 72.
            RectangleF m = new RectangleF(e.MarginBounds.X * 0.72f, e.MarginBounds.Y * 0.72f,
                e.MarginBounds.Width * 0.72f, e.MarginBounds.Height * 0.72f);
            // Each text line advances by the font height in points plus the extra spacing from
            // Init.
            float lh = _font.GetHeight(g) + _lineDist;
            float y = m.Top;
            while (_pos < _lines.Count)
            {
                string line = _lines[_pos];
                if (line == PAGE)
                {
                    _pos++;
                    // A page marker at the end of the list ends the job instead of adding a blank
                    // page.
                    e.HasMorePages = _pos < _lines.Count;
                    return;
                }
                if (line.StartsWith("[IMG@") && line.EndsWith("]"))
                {
                    // Strips "[IMG@" and "]" to get the path; a missing picture is skipped without
                    // error.
                    string file = imgFile(line.Substring(5, line.Length - 6));
                    if (file != null)
                    {
                        using (Image img = Image.FromFile(file))
                        {
                            // Pixels over the image's own DPI give points, e.g. 300 px at 150 DPI
                            // is 144 pt.
                            float w = img.Width * 72f / img.HorizontalResolution;
                            float h = img.Height * 72f / img.VerticalResolution;
                            // A picture that doesn't fit moves to the next page unless the page is
                            // still empty, so an oversized one is drawn anyway instead of being
                            // deferred forever.
                            if (y + h > m.Bottom && y > m.Top)
                            {
                                e.HasMorePages = true;
                                return;
                            }
                            g.DrawImage(img, m.Left, y, w, h);
                            y += h;
                        }
                    }
                }
                else
                {
                    // Same rule for text: a line starting an empty page is always drawn, even if
                    // taller than the page.
                    if (y + lh > m.Bottom && y > m.Top)
                    {
                        e.HasMorePages = true;
                        return;
                    }
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddString(line, _font.FontFamily, (int)_font.Style, _font.SizeInPoints,
                            new PointF(m.Left, y), StringFormat.GenericDefault);
                        g.FillPath(Brushes.Black, path);
                    }
                    y += lh;
                }
                // Reached only after drawing, so an item deferred to the next page is retried from
                // this same position.
                _pos++;
            }
            e.HasMorePages = false;
        }

        /// <summary>
        /// GDI+ opens the picture itself, without Mono's IOMAP, so it gets a full native path.
        /// </summary>
        private static string imgFile(string path)
        {
            if (!File.Exists(path))
            {
                // Retries with forward slashes, for paths written with Windows separators.
                path = path.Replace('\\', '/');
            }
            return File.Exists(path) ? Path.GetFullPath(path) : null;
        }
    }
}
