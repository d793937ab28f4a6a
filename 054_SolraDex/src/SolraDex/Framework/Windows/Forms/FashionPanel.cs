/*
 * A panel that draws its own border, with a separate colour and width for each side. It draws this
 * border only when BorderStyle is None, so the border never stacks on the built-in one.
 * BorderWidth supplies the four side widths, and a side whose width is zero shows no line.
 * Resizing triggers a full repaint so the border follows the new client edges.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SolraDex.Framework.Windows.Forms
{
    public class FashionPanel : Panel
    {
        private Color _leftBorderColor = Color.Black;
        private Color _topBorderColor = Color.Black;
        private Color _rightBorderColor = Color.Black;
        private Color _bottomBorderColor = Color.Black;
        /// <summary>
        /// This Padding only holds four side widths in pixels. It does not give any spacing to
        /// child controls.
        /// </summary>
        private Padding _borderWidth;

        public Padding BorderWidth
        {
            get { return _borderWidth; }
            set { _borderWidth = value; }
        }

        public Color LeftBorderColor
        {
            get { return _leftBorderColor; }
            set { _leftBorderColor = value; }
        }

        public Color TopBorderColor
        {
            get { return _topBorderColor; }
            set { _topBorderColor = value; }
        }

        public Color RightBorderColor
        {
            get { return _rightBorderColor; }
            set { _rightBorderColor = value; }
        }

        public Color BottomBorderColor
        {
            get { return _bottomBorderColor; }
            set { _bottomBorderColor = value; }
        }

        public FashionPanel()
        {
            // Every width starts at zero, so no side is drawn until BorderWidth is assigned.
            _borderWidth.Left = 0;
            _borderWidth.Top = 0;
            _borderWidth.Right = 0;
            _borderWidth.Bottom = 0;
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // With any other BorderStyle, the border is left to the base panel.
            if (this.BorderStyle == BorderStyle.None)
            {
                // ControlPaint.DrawBorder draws each side inward from the client edge with that
                // side's own colour and width. With Left 2 and Top 1, this gives a 2-pixel band
                // down the left and a 1-pixel band along the top.
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle,
                                        _leftBorderColor, this.BorderWidth.Left, ButtonBorderStyle.Solid, //左边   
                                        _topBorderColor, this.BorderWidth.Top, ButtonBorderStyle.Solid, //上边   
                                        _rightBorderColor, this.BorderWidth.Right, ButtonBorderStyle.Solid, //右边   
                                        _bottomBorderColor, this.BorderWidth.Bottom, ButtonBorderStyle.Solid);//底边   
            }
        }

        protected override void OnResize(System.EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // Refresh repaints the whole panel at once, so the border is redrawn at the new client
            // edges.
            base.Refresh();
        }
    }
}
