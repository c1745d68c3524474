// Stand-in for the widget tree of the NuclearWinter UI toolkit (NuclearWinter.UI), which no
// registry serves: widgets laid out by their AnchoredRect, groups that hold them, panels and
// box groups that stack their children.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NuclearWinter.UI
{
    public abstract class Widget
    {
        protected Widget(Screen screen)
        {
            Screen = screen;
        }

        public AnchoredRect AnchoredRect { get; set; } = AnchoredRect.CreateFull(0);

        public Rectangle LayoutRect { get; private set; }

        internal Screen Screen { get; }

        internal virtual int ContentWidth => 0;

        internal virtual int ContentHeight => 0;

        /// <summary>
        /// Tooltips and fades stay plain, so there is nothing to animate.
        /// </summary>
        public void Update(float elapsedTime)
        {
        }

        /// <summary>
        /// Places the widget in <paramref name="area"/> by its AnchoredRect, then its children.
        /// </summary>
        public void DoLayout(Rectangle area)
        {
            LayoutRect = AnchoredRect.Resolve(area, ContentWidth, ContentHeight);
            LayoutChildren();
        }

        internal virtual void LayoutChildren()
        {
        }

        internal abstract void Draw(System.Drawing.Graphics canvas);

        /// <summary>
        /// The widget under the pointer that takes clicks, or null.
        /// </summary>
        internal virtual Widget HitTest(int x, int y)
        {
            return null;
        }

        internal virtual void OnClick(int x, int y)
        {
        }
    }

    /// <summary>
    /// Holds children, each laid out in the group's whole area; later children are drawn on top.
    /// </summary>
    public class Group : Widget
    {
        internal Group(Screen screen)
            : base(screen)
        {
        }

        internal List<Widget> Children { get; } = new List<Widget>();

        internal override int ContentWidth => Children.Select(child => child.AnchoredRect.Extent(true, child.ContentWidth)).DefaultIfEmpty().Max();

        internal override int ContentHeight => Children.Select(child => child.AnchoredRect.Extent(false, child.ContentHeight)).DefaultIfEmpty().Max();

        public void AddChild(Widget widget)
        {
            Children.Add(widget);
        }

        public void Clear()
        {
            Children.Clear();
        }

        internal override void LayoutChildren()
        {
            foreach (var child in Children)
            {
                child.DoLayout(LayoutRect);
            }
        }

        internal override void Draw(System.Drawing.Graphics canvas)
        {
            foreach (var child in Children)
            {
                child.Draw(canvas);
            }
        }

        internal override Widget HitTest(int x, int y)
        {
            return Enumerable.Reverse(Children).Select(child => child.HitTest(x, y)).FirstOrDefault(widget => widget != null);
        }
    }

    public class Panel : Group
    {
        private readonly Texture2D frame;

        public Panel(Screen screen, Texture2D frame, int cornerSize)
            : base(screen)
        {
            this.frame = frame;
        }

        internal override void Draw(System.Drawing.Graphics canvas)
        {
            Painter.DrawFrame(canvas, frame, LayoutRect, true);
            base.Draw(canvas);
        }
    }

    /// <summary>
    /// Stacks its children along its orientation from its start, with spacing between them. With
    /// Anchor.Center a child of fixed size across the group is centred across it.
    /// </summary>
    public class BoxGroup : Group
    {
        private readonly Orientation orientation;

        private readonly int spacing;

        private readonly Anchor anchor;

        public BoxGroup(Screen screen, Orientation orientation, int spacing, Anchor anchor)
            : base(screen)
        {
            this.orientation = orientation;
            this.spacing = spacing;
            this.anchor = anchor;
        }

        private bool IsHorizontal => orientation == Orientation.Horizontal;

        internal override int ContentWidth => IsHorizontal ? StackedLength() : base.ContentWidth;

        internal override int ContentHeight => IsHorizontal ? base.ContentHeight : StackedLength();

        internal override void LayoutChildren()
        {
            var position = IsHorizontal ? LayoutRect.X : LayoutRect.Y;
            foreach (var child in Children)
            {
                var length = AlongExtent(child);
                var acrossStart = IsHorizontal ? LayoutRect.Y : LayoutRect.X;
                var acrossLength = IsHorizontal ? LayoutRect.Height : LayoutRect.Width;
                var acrossExtent = child.AnchoredRect.Extent(!IsHorizontal, IsHorizontal ? child.ContentHeight : child.ContentWidth);
                if (anchor == Anchor.Center && acrossExtent > 0 && child.AnchoredRect.HasSize(!IsHorizontal))
                {
                    acrossStart += (acrossLength - acrossExtent) / 2;
                    acrossLength = acrossExtent;
                }

                child.DoLayout(IsHorizontal
                    ? new Rectangle(position, acrossStart, length, acrossLength)
                    : new Rectangle(acrossStart, position, acrossLength, length));
                position += length + spacing;
            }
        }

        private int AlongExtent(Widget child)
        {
            return child.AnchoredRect.Extent(IsHorizontal, IsHorizontal ? child.ContentWidth : child.ContentHeight);
        }

        private int StackedLength()
        {
            return Children.Sum(AlongExtent) + spacing * System.Math.Max(0, Children.Count - 1);
        }
    }
}
