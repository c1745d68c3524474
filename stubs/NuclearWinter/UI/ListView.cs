// Stand-in for the list view of the NuclearWinter UI toolkit (NuclearWinter.UI), which no registry
// serves: column headers over rows of text cells; a click on a row selects it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace NuclearWinter.UI
{
    public class ListView : Widget
    {
        private const int CellPadding = 5;

        public ListView(Screen screen)
            : base(screen)
        {
        }

        public List<ListViewColumn> Columns { get; } = new List<ListViewColumn>();

        public List<ListViewRow> Rows { get; } = new List<ListViewRow>();

        public ListViewRow SelectedRow { get; private set; }

        public Action<ListView> SelectHandler { get; set; }

        internal override int ContentWidth => Columns.Sum(column => column.Width);

        internal override int ContentHeight => HeaderHeight + Rows.Count * RowHeight;

        private int HeaderHeight => Columns.Select(column => column.Label.ContentHeight).DefaultIfEmpty().Max();

        private int RowHeight => Screen.Style.MediumFont.Measure("Hg").Height + 2 * CellPadding;

        internal override void LayoutChildren()
        {
            var x = LayoutRect.X;
            foreach (var column in Columns)
            {
                column.Label.DoLayout(new Rectangle(x, LayoutRect.Y, column.Width, HeaderHeight));
                x += column.Width;
            }
        }

        internal override void Draw(Graphics canvas)
        {
            Painter.DrawFrame(canvas, Screen.Style.ListViewStyle.ListViewFrame, LayoutRect, false);
            foreach (var column in Columns)
            {
                Painter.DrawFrame(canvas, Screen.Style.ListViewStyle.ColumnHeaderFrame, column.Label.LayoutRect, true);
                column.Label.Draw(canvas);
            }

            var y = LayoutRect.Y + HeaderHeight;
            foreach (var row in Rows)
            {
                // Rows that do not fit below the header are cut off and cannot be scrolled to,
                // unlike NuclearWinter's list view, which scrolls.
                if (y + RowHeight > LayoutRect.Y + LayoutRect.Height)
                {
                    break;
                }

                var x = LayoutRect.X;
                foreach (var pair in Columns.Zip(row.Cells, (column, cell) => new { column.Width, Cell = cell }))
                {
                    var area = new Rectangle(x, y, pair.Width, RowHeight);
                    Painter.DrawFrame(canvas, row == SelectedRow ? Screen.Style.ListViewStyle.SelectedCellFrame : Screen.Style.ListViewStyle.CellFrame, area, true);
                    pair.Cell.Draw(canvas, new Rectangle(x + CellPadding, y, pair.Width - 2 * CellPadding, RowHeight));
                    x += pair.Width;
                }

                y += RowHeight;
            }
        }

        internal override Widget HitTest(int x, int y)
        {
            return LayoutRect.Contains(x, y) ? this : null;
        }

        internal override void OnClick(int x, int y)
        {
            var offset = y - LayoutRect.Y - HeaderHeight;
            if (offset < 0 || offset / RowHeight >= Rows.Count)
            {
                return;
            }

            SelectedRow = Rows[offset / RowHeight];
            SelectHandler?.Invoke(this);
        }
    }

    public class ListViewColumn
    {
        public ListViewColumn(ListView listView, string text, int width)
        {
            Label = new Label(listView.Screen, text);
            Width = width;
        }

        public Label Label { get; }

        internal int Width { get; }
    }

    public class ListViewRow
    {
        public ListViewRow(params ListViewCell[] cells)
            : this(cells, null)
        {
        }

        public ListViewRow(ListViewCell[] cells, object tag)
        {
            Cells = cells;
            Tag = tag;
        }

        public object Tag { get; }

        internal ListViewCell[] Cells { get; }
    }

    public abstract class ListViewCell
    {
        internal abstract void Draw(Graphics canvas, Rectangle area);
    }

    public class ListViewTextCell : ListViewCell
    {
        private readonly ListView listView;

        public ListViewTextCell(ListView listView, string text)
        {
            this.listView = listView;
            Text = text;
        }

        internal string Text { get; }

        internal override void Draw(Graphics canvas, Rectangle area)
        {
            Painter.DrawText(canvas, Text, listView.Screen.Style.MediumFont, listView.Screen.Style.DefaultTextColor, area, StringAlignment.Near, false);
        }
    }
}
