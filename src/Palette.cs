/*
 * Fixed light color scheme for the Windows Forms interface: white background, blue-gray surfaces
 * and lines, dark ink, a blue accent, amber and danger red.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VideoLite
{
    internal static class Palette
    {
        /// <summary>
        /// Parses "#rrggbb" strings through ColorTranslator, so each color reads as plain HTML hex.
        /// </summary>
        static Color Hex(string h) { return ColorTranslator.FromHtml(h); }
        public static readonly Color Background = Hex("#ffffff");
        public static readonly Color Surface = Hex("#f6f9fd");
        public static readonly Color Surface2 = Hex("#e9f0f8");
        public static readonly Color Line = Hex("#d3dde9");
        public static readonly Color LineStrong = Hex("#76869b");
        public static readonly Color Ink = Hex("#0f1b2d");
        public static readonly Color InkSecondary = Hex("#435166");
        public static readonly Color InkTertiary = Hex("#56657b");
        public static readonly Color Accent = Hex("#1a73c9");
        public static readonly Color AccentText = Hex("#1767b8");
        public static readonly Color AccentSoft = Hex("#eaf4fe");
        /// <summary>
        /// Amber is the dark text tone and AmberSoft its pale fill.
        /// </summary>
        public static readonly Color Amber = Hex("#8a5800");
        public static readonly Color AmberSoft = Hex("#fbefd6");
        public static readonly Color Danger = Hex("#c0392b");
    }
}
