/*
 * A list box that draws every item itself. A selected item gets SelectedBackgroundColor behind
 * text in SelectedFontColor, and any other item gets BackColor behind ForeColor. LineHeight is
 * copied to ItemHeight each time an item is drawn. ItemPadding moves the text away from the item's
 * top-left corner.
 */
using System.Windows.Forms;
using System.Drawing;


namespace SolraDex.Framework.Windows.Forms
{
    public class FashionListBox : ListBox
    {
        /// <summary>
        /// Item height in pixels, applied to ItemHeight inside OnDrawItem.
        /// </summary>
        private int _lineHeight = 13;
        private Padding _itemPadding;
        private Color _selectedFontColor = Control.DefaultForeColor;
        private Color _selectedBackgroundColor;

        public Color SelectedBackgroundColor
        {
            get { return _selectedBackgroundColor; }
            set { _selectedBackgroundColor = value; }
        }

        public Color SelectedFontColor
        {
            get { return _selectedFontColor; }
            set { _selectedFontColor = value; }
        }

        public int LineHeight
        {
            get { return _lineHeight; }
            set { _lineHeight = value; }
        }

        public Padding ItemPadding
        {
            get { return _itemPadding; }
            set { _itemPadding = value; }
        }

        public FashionListBox()   //设置ListBox执行重绘操作
        {
            // OwnerDrawFixed makes the control hand item drawing to OnDrawItem, so the override
            // below takes effect.
            this.DrawMode = DrawMode.OwnerDrawFixed;
            // The drawing code reads only the Left and Top sides of this padding.
            _itemPadding.Left = 0;
            _itemPadding.Top = 0;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            // Returning here keeps Items[e.Index] from being read when the list has no items.
            if (this.Items.Count == 0)
            {
                return;
            }
            this.ItemHeight = _lineHeight;
            using (e.Graphics)
            {
                Color foreColor = this.ForeColor;
                // State is a set of flags, so Selected is tested with a mask. A selected item may
                // carry other flags such as Focus at the same time.
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)  //选中的情况
                {
                    foreColor = this.SelectedFontColor;
                    e.Graphics.FillRectangle(new SolidBrush(SelectedBackgroundColor), e.Bounds);
                }
                else
                {
                    e.Graphics.FillRectangle(new SolidBrush(this.BackColor), e.Bounds);
                }
                Brush foreBrush = new SolidBrush(foreColor);
                // The text origin is the item bounds shifted by the padding. An item at (0,26)
                // with Left 4 and Top 2 draws its text at (4,28).
                int px = this.ItemPadding.Top;
                e.Graphics.DrawString(this.GetItemText(this.Items[e.Index]), e.Font, foreBrush, e.Bounds.X + this.ItemPadding.Left, e.Bounds.Y + px);
                e.DrawFocusRectangle();
            }
        }
    }
}
