/*
 * Paints a report cell split by diagonal lines, with a text in each part, reading every style
 * setting for its row and column from the CellSetParser. draw fills the background, picks a pen
 * width and splits the cell's value on commas. It then draws either one diagonal with two texts or
 * two diagonals with three texts. getFont runs first in draw because the text helpers measure and
 * draw with the font field it sets. setScale changes the size used on the next draw.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using com.fenterel.report.view;
using com.fenterel.report.common;
using com.fenterel.report.cellset;

namespace com.fenterel.report.pager
{
    public class LeanLine
    {
        /// <summary>
        /// Property identifiers passed to parser.getPropertyValue for this cell.
        /// </summary>
        private const int VALUE = 4102;
        private const int FONT_NAME = 4301;
        private const int FONT_SIZE = 4302;
        private const int TEXT_COLOR = 4303;
        private const int FONT_BOLD = 4304;
        private const int FONT_ITALIC = 4305;
        private const int BACK_COLOR = 4413;
        private const int CURRENT_DRAW_LEAN = 4414;
        private const int LEAN_LINE_COLOR = 4415;

        private CellSetParser parser;
        private int row;
        private int col;
        private Font font;
        private SizeF fm;
        /// <summary>
        /// The zoom factor applied to the font size; 1 draws at the stored size.
        /// </summary>
        private float scale = 1;

        public LeanLine(CellSetParser parser, int row, int col)
        {
            this.parser = parser;
            this.row = row;
            this.col = col;
        }

        public void setScale(float scale)
        {
            this.scale = scale;
        }

        public void draw(Graphics g, int x, int y, int w, int h)
        {
            this.getFont(scale);
            //背景色
            Object o = parser.getPropertyValue(row, col, BACK_COLOR);
            // Colour properties are stored as ARGB integers and read back through their text form.
            Color backColor = Color.FromArgb(Int32.Parse(o.ToString()));
            Rectangle rec = new Rectangle(x, y, w, h);
            g.FillRectangle(new SolidBrush(backColor), rec);
            //斜线
            o = parser.getPropertyValue(row, col, CURRENT_DRAW_LEAN);

            // The pen width defaults to 0.75 and is raised to 1, 1.5, 2 or 3 for the matching
            // line-weight constants.
            Pen pen = new Pen(Brushes.Black, 0.75F);
            int lean = Int32.Parse(o.ToString());
            if (lean == CellPropertyDefine.CLL_100_LINE)
            {
                pen = new Pen(Brushes.Black, 1);
            }
            else if (lean == CellPropertyDefine.CLL_150_LINE)
            {
                pen = new Pen(Brushes.Black, 1.5F);
            }
            else if (lean == CellPropertyDefine.CLL_200_LINE)
            {
                pen = new Pen(Brushes.Black, 2);
            }
            else if (lean == CellPropertyDefine.CLL_300_LINE)
            {
                pen = new Pen(Brushes.Black, 3);
            }

            o = parser.getPropertyValue(row, col, VALUE);
            string strSplit = ",";
            // A blank value falls back to a lone comma, which splits into two empty texts. A value
            // without a comma yields one part and an empty second text.
            if (o != null && o.ToString().Trim().Length > 0) strSplit = o.ToString().Trim();
            string[] s = strSplit.Split(',');

            //设置显示文字信息
            if (s.Length < 3)
            {
                //绘制斜线
                this.drawLeanLine(g, x, y, x + w - 1, y + h - 1, pen);
                //第一个数据
                string t = s[0];
                this.drawText1(g, x, y, w, h, t);
                //第二个数据
                t = s.Length > 1 ? s[1] : "";
                this.drawText2(g, x, y, w, h, t);
            }
            else
            {
                //绘制斜线
                this.drawLeanLine(g, x, y, x + w * 2 / 3, y + h - 1, pen);
                this.drawLeanLine(g, x, y, x + w - 1, y + h * 3 / 5, pen);
                //第一个数据
                string t = s[0];
                this.drawText1(g, x, y, w, h, t);
                //第二个数据
                t = s[1];
                this.drawText2(g, x, y, w, h, t);
                //第三个数据
                string t2 = s[2];
                this.drawText3(g, x, y, w, h, t2);
            }

        }

        private void drawLeanLine(Graphics g, int x1, int y1, int x2, int y2, Pen bs)
        {
            Object o = parser.getPropertyValue(row, col, LEAN_LINE_COLOR);
            Color bc = Color.FromArgb(Int32.Parse(o.ToString()));
            // The caller's pen is recoloured in place before drawing.
            bs.Color = bc;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.DrawLine(bs, x1, y1, x2, y2);
        }

        private Color setTextColor()
        {
            Object o = parser.getPropertyValue(row, col, TEXT_COLOR);
            Color bc = Color.FromArgb(Int32.Parse(o.ToString()));
            return bc;
        }

        private void drawText1(Graphics g, int x, int y, int w, int h, string text)
        {
            fm = g.MeasureString(text, font);
            // The first text sits in the bottom-left part, 5 pixels in, with its measured box
            // resting on the bottom edge.
            float txtLeft = x + 5;
            float txtTop = y + h - fm.Height;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawString(text, font, new SolidBrush(this.setTextColor()), new PointF(txtLeft, txtTop));
        }

        private void drawText2(Graphics g, int x, int y, int w, int h, string text)
        {
            fm = g.MeasureString(text, font);
            // The second text sits in the top-right part, right-aligned 5 pixels from the right
            // edge and 4 below the top.
            float txtLeft = x + w - 5 - fm.Width;
            float txtTop = y + 4;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawString(text, font, new SolidBrush(this.setTextColor()), new PointF(txtLeft, txtTop));
        }

        private void drawText3(Graphics g, int x, int y, int w, int h, string text)
        {
            // Lays out the third text one character at a time from last to first, starting near
            // the bottom-right corner. Each step moves left by the character width plus 2 and up
            // in proportion to h/w, so the text climbs along the cell's slope. Example: in a 100
            // by 50 cell, a 10-pixel character moves the next one 12 left and 6 up.
            fm = g.MeasureString(text, font);
            float charH = fm.Height;
            float lt = x + w - 4;
            float tp = y + h - 2;

            int len = text.Length;
            for (int i = len - 1; i >= 0; i--)
            {
                int idx = i;
                int endidx = i + 1;
                if (endidx > len - 1)
                {
                    endidx = len - 1;
                }
                string a = text.Substring(idx, 1);
                fm = g.MeasureString(a, font);
                float charW = fm.Width;
                float x1 = lt - charW;
                float y1 = tp - charH;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawString(a, font, new SolidBrush(this.setTextColor()), new PointF(x1, y1));
                lt = lt - charW - 2;
                tp -= (int)((charW + 2) * h * 1.0 / w);
            }
        }

        private void getFont(float scale)
        {
            Object o = parser.getPropertyValue(row, col, FONT_NAME);
            // Used when no font name property is set.
            String name = "宋体";
            if (o != null)
            {
                name = o.ToString();
            }
            o = parser.getPropertyValue(row, col, FONT_SIZE);
            int size = 12;
            if (o != null)
            {
                size = Int32.Parse(o.ToString());
            }
            // The size is scaled, then reduced by 2 with a floor of 1 when the font is built.
            // Example: stored size 12 at scale 1.5 gives 18, and so a 16-point font.
            size = (int)(size * scale);

            FontStyle style = FontStyle.Regular;
            o = parser.getPropertyValue(row, col, FONT_BOLD);
            if (o != null && (bool)o)
            {
                style = FontStyle.Bold;
            }
            o = parser.getPropertyValue(row, col, FONT_ITALIC);
            if (o != null && (bool)o)
            {
                // If both bold and italic are set, the style ends as italic alone, since this
                // assignment replaces Bold.
                style = FontStyle.Italic;
            }

            font = new Font(name, Math.Max(size - 2, 1), style);
        }
    }
}
