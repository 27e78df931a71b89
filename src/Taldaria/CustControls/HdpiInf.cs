/*
 * Reads the screen DPI once into a shared instance and scales sizes given at 96 DPI to it.
 */
using System;
using System.Drawing;

namespace Taldaria.CustControls
{
    /// <summary>
    /// The screen resolution, for scaling sizes given at 96 DPI.
    /// </summary>
    public class HdpiInf
    {
        public static readonly HdpiInf DEFAULT = new HdpiInf();

        private float _dpiX = 96;
        private float _dpiY = 96;

        private HdpiInf()
        {
            try
            {
                // A Graphics for the null window handle reports the desktop DPI; if this fails
                // both values stay at 96.
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    _dpiX = g.DpiX;
                    _dpiY = g.DpiY;
                }
            }
            catch (Exception)
            {
                // 无屏幕时按 96 DPI
            }
        }

        public int ScaleX(int x)
        {
            // Rounds to nearest, e.g. at 144 DPI, 10 becomes 15.
            return (int)Math.Round(x * _dpiX / 96);
        }

        public int ScaleY(int y)
        {
            return (int)Math.Round(y * _dpiY / 96);
        }
    }
}
