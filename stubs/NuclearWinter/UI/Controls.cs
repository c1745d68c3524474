// Stand-in for the labels, buttons and text areas of the NuclearWinter UI toolkit
// (NuclearWinter.UI), which no registry serves. Tooltips and focus stay plain.
using System;
using System.Drawing;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace NuclearWinter.UI
{
    public class Label : Widget
    {
        private const int HorizontalPadding = 10;

        private const int VerticalPadding = 5;

        private readonly Anchor anchor;

        public Label(Screen screen, string text = "", Anchor anchor = Anchor.Start)
            : this(screen, text, anchor, screen.Style.DefaultTextColor)
        {
        }

        public Label(Screen screen, string text, Color color)
            : this(screen, text, Anchor.Start, color)
        {
        }

        public Label(Screen screen, string text, Anchor anchor, Color color)
            : base(screen)
        {
            Text = text;
            this.anchor = anchor;
            Color = color;
        }

        public string Text { get; set; }

        public UIFont Font { get; set; }

        public Color Color { get; set; }

        internal override int ContentWidth => UsedFont.Measure(Text).Width + 2 * HorizontalPadding;

        internal override int ContentHeight => UsedFont.Measure(Text).Height + 2 * VerticalPadding;

        private UIFont UsedFont => Font ?? Screen.Style.MediumFont;

        internal override void Draw(Graphics canvas)
        {
            var area = new Rectangle(LayoutRect.X + HorizontalPadding, LayoutRect.Y, LayoutRect.Width - 2 * HorizontalPadding, LayoutRect.Height);
            Painter.DrawText(canvas, Text, UsedFont, Color, area, anchor == Anchor.Center ? StringAlignment.Center : StringAlignment.Near, false);
        }
    }

    public class Button : Widget
    {
        public Button(Screen screen, string text)
            : base(screen)
        {
            Text = text;
        }

        public UIFont Font { get; set; }

        public string TooltipText { get; set; }

        public Action<Button> ClickHandler { get; set; }

        internal string Text { get; }

        internal override int ContentWidth => UsedFont.Measure(Text).Width + 2 * Screen.Style.ButtonHorizontalPadding;

        internal override int ContentHeight => Math.Max(Screen.Style.DefaultButtonHeight, UsedFont.Measure(Text).Height + 2 * Screen.Style.ButtonVerticalPadding);

        private UIFont UsedFont => Font ?? Screen.Style.MediumFont;

        internal override void Draw(Graphics canvas)
        {
            Painter.DrawFrame(canvas, Screen.IsPressed(this) ? Screen.Style.ButtonDownFrame : Screen.Style.ButtonFrame, LayoutRect, true);
            Painter.DrawText(canvas, Text, UsedFont, Screen.Style.DefaultTextColor, LayoutRect, StringAlignment.Center, false);
        }

        internal override Widget HitTest(int x, int y)
        {
            return LayoutRect.Contains(x, y) ? this : null;
        }

        internal override void OnClick(int x, int y)
        {
            ClickHandler?.Invoke(this);
        }
    }

    /// <summary>
    /// Shows a text wrapped to its width.
    /// </summary>
    public class TextArea : Widget
    {
        private const int Padding = 10;

        public TextArea(Screen screen)
            : base(screen)
        {
        }

        public UIFont Font { get; set; }

        /// <summary>
        /// Unlike NuclearWinter's, this text area never takes typed input, so IsReadOnly is stored
        /// but never read.
        /// </summary>
        public bool IsReadOnly { get; set; }

        internal string Text { get; private set; } = string.Empty;

        public void ReplaceContent(string text)
        {
            Text = text;
        }

        internal override void Draw(Graphics canvas)
        {
            Painter.DrawFrame(canvas, Screen.Style.TextAreaFrame, LayoutRect, true);
            var area = new Rectangle(LayoutRect.X + Padding, LayoutRect.Y + Padding, LayoutRect.Width - 2 * Padding, LayoutRect.Height - 2 * Padding);
            Painter.DrawText(canvas, Text, Font ?? Screen.Style.ParagraphFont, Screen.Style.DefaultTextColor, area, StringAlignment.Near, true);
        }
    }
}
