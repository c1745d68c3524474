// Stand-in for the style and font types of the NuclearWinter UI toolkit (NuclearWinter.UI), which
// no registry serves: the fonts, frames, colours and sizes the program sets, read by the widgets
// when they are drawn.
using System.Drawing;
using System.Drawing.Text;
using Microsoft.Xna.Framework.Graphics;

namespace NuclearWinter.UI
{
    public class Style
    {
        public UIFont ExtraLargeFont { get; set; }

        public UIFont LargeFont { get; set; }

        public UIFont MediumFont { get; set; }

        public UIFont ParagraphFont { get; set; }

        public UIFont SmallFont { get; set; }

        public Microsoft.Xna.Framework.Color DefaultTextColor { get; set; }

        public int DefaultButtonHeight { get; set; }

        public Texture2D ButtonFrame { get; set; }

        public Texture2D ButtonDownFrame { get; set; }

        public Texture2D ButtonHoverOverlay { get; set; }

        public Texture2D ButtonFocusOverlay { get; set; }

        public Texture2D ButtonDownOverlay { get; set; }

        public int ButtonCornerSize { get; set; }

        public int ButtonVerticalPadding { get; set; }

        public int ButtonHorizontalPadding { get; set; }

        public int RadioButtonCornerSize { get; set; }

        public int RadioButtonFrameOffset { get; set; }

        public int EditBoxCornerSize { get; set; }

        public Texture2D Panel { get; set; }

        public int PanelCornerSize { get; set; }

        public Texture2D PopupFrame { get; set; }

        public int PopupFrameCornerSize { get; set; }

        public Texture2D TooltipFrame { get; set; }

        public Box TooltipPadding { get; set; }

        public Texture2D TextAreaFrame { get; set; }

        public int TextAreaFrameCornerSize { get; set; }

        public Texture2D TextAreaGutterFrame { get; set; }

        public int TextAreaGutterCornerSize { get; set; }

        public Texture2D ListRowInsertMarker { get; set; }

        public Texture2D VerticalScrollbar { get; set; }

        public int VerticalScrollbarCornerSize { get; set; }

        public int ProgressBarFrameCornerSize { get; set; }

        public int ProgressBarCornerSize { get; set; }

        public ListViewStyle ListViewStyle { get; } = new ListViewStyle();

        public NotebookStyle NotebookStyle { get; } = new NotebookStyle();
    }

    public class ListViewStyle
    {
        public Texture2D ListViewFrame { get; set; }

        public int ListViewFrameCornerSize { get; set; }

        public Texture2D CellFrame { get; set; }

        public Texture2D SelectedCellFrame { get; set; }

        public Texture2D CellFocusOverlay { get; set; }

        public Texture2D CellHoverOverlay { get; set; }

        public int CellCornerSize { get; set; }

        public Texture2D ColumnHeaderFrame { get; set; }
    }

    public class NotebookStyle
    {
        public int TabCornerSize { get; set; }
    }

    /// <summary>
    /// Padding on the four sides of a box; only tooltips use it, and they stay plain.
    /// </summary>
    public struct Box
    {
        public Box(int all)
        {
        }
    }

    public class UIFont
    {
        private static readonly System.Drawing.Graphics MeasuringCanvas = System.Drawing.Graphics.FromImage(new Bitmap(1, 1));

        public UIFont(SpriteFont spriteFont)
        {
            Font = spriteFont.Font;
        }

        internal Font Font { get; }

        /// <summary>
        /// Layout may run off the window's thread, so the shared canvas is locked.
        /// </summary>
        internal Size Measure(string text)
        {
            lock (MeasuringCanvas)
            {
                return Size.Ceiling(MeasuringCanvas.MeasureString(text, Font));
            }
        }
    }

    /// <summary>
    /// Draws the frames and texts of the widgets. A frame is its texture stretched over the area;
    /// an outline marks it where the plain placeholder textures alone would not.
    /// </summary>
    internal static class Painter
    {
        private static readonly Pen OutlinePen = new Pen(System.Drawing.Color.FromArgb(70, 70, 80));

        internal static void DrawFrame(System.Drawing.Graphics canvas, Texture2D frame, Microsoft.Xna.Framework.Rectangle area, bool outline)
        {
            if (frame != null)
            {
                canvas.DrawImage(frame.Image, area.ToDrawing());
            }

            if (outline)
            {
                canvas.DrawRectangle(OutlinePen, area.X, area.Y, area.Width - 1, area.Height - 1);
            }
        }

        internal static void DrawText(System.Drawing.Graphics canvas, string text, UIFont font, Microsoft.Xna.Framework.Color color, Microsoft.Xna.Framework.Rectangle area, StringAlignment alignment, bool wrap)
        {
            using (var brush = new SolidBrush(color.Value))
            using (var format = new StringFormat { Alignment = alignment, LineAlignment = wrap ? StringAlignment.Near : StringAlignment.Center })
            {
                if (!wrap)
                {
                    format.FormatFlags = StringFormatFlags.NoWrap;
                }

                canvas.TextRenderingHint = TextRenderingHint.AntiAlias;
                canvas.DrawString(text, font.Font, brush, area.ToDrawing(), format);
            }
        }
    }
}
