// Stand-in for the layout types of the NuclearWinter UI toolkit (NuclearWinter.UI), which no
// registry serves: how a widget is placed in the area its parent gives it.
using System;
using Microsoft.Xna.Framework;

namespace NuclearWinter.UI
{
    public enum Anchor
    {
        Start,
        Center
    }

    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Offsets from the edges of the parent's area, and a size where one is fixed. A side with no
    /// size spans between its two offsets, or takes the widget's content size.
    /// </summary>
    public class AnchoredRect
    {
        private int? left;

        private int? top;

        private int? right;

        private int? bottom;

        private int? width;

        private int? height;

        public static AnchoredRect CreateTopLeftAnchored(int left, int top, int width, int height)
        {
            return new AnchoredRect { left = left, top = top, width = width, height = height };
        }

        public static AnchoredRect CreateBottomLeftAnchored(int left, int bottom, int width, int height)
        {
            return new AnchoredRect { left = left, bottom = bottom, width = width, height = height };
        }

        public static AnchoredRect CreateFull(int value)
        {
            return new AnchoredRect { left = value, top = value, right = value, bottom = value };
        }

        internal Rectangle Resolve(Rectangle area, int contentWidth, int contentHeight)
        {
            int x, y, resolvedWidth, resolvedHeight;
            Place(area.X, area.Width, left, right, width, contentWidth, out x, out resolvedWidth);
            Place(area.Y, area.Height, top, bottom, height, contentHeight, out y, out resolvedHeight);
            return new Rectangle(x, y, resolvedWidth, resolvedHeight);
        }

        /// <summary>
        /// The room the widget takes along one axis when stacked or measured: its start offset,
        /// size and end offset. A widget anchored to the end edge only hangs from it and takes none.
        /// </summary>
        internal int Extent(bool horizontal, int content)
        {
            var start = horizontal ? left : top;
            var end = horizontal ? right : bottom;
            var size = horizontal ? width : height;
            return start == null ? 0 : Math.Max(0, start.Value + (size ?? content) + (end ?? 0));
        }

        internal bool HasSize(bool horizontal)
        {
            return (horizontal ? width : height) != null;
        }

        private static void Place(int areaStart, int areaLength, int? start, int? end, int? size, int content, out int position, out int length)
        {
            if (size == null && start != null && end != null)
            {
                position = areaStart + start.Value;
                length = areaLength - start.Value - end.Value;
                return;
            }

            length = size ?? content;
            position = start != null ? areaStart + start.Value : end != null ? areaStart + areaLength - end.Value - length : areaStart;
        }
    }
}
