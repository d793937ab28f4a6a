/*
 * Shapes forms and buttons to a bitmap and lets the form be dragged by its body.
 * CreateControlRegion sizes the control to the bitmap, uses it as the background and clips the
 * control to a region built from the bitmap's non-background pixels. The mouse overrides then move
 * the form while the left button is held, using an offset captured at press time.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Imaging;

namespace SolraDex.Framework.Windows.Forms
{
    /// <summary>
    /// 不规则形状窗体类
    /// </summary>
    public class IrregularForm : Form
    {
        /// <summary>
        /// Holds the negated client coordinates of the press point; adding it to the screen cursor
        /// position gives the new Location.
        /// </summary>
        private Point mouseOffset; // Store the mouse offset when the form is clicked
        private bool isMouseDown = false; // Whether the mouse is down

        #region 构造方法
        /// <summary>
        /// 初始化IrregularForm类的新实例。
        /// </summary>
        public IrregularForm()
        {

        }
        #endregion

        #region 静态方法
        /// <summary>
        /// 基于图形创建窗体
        /// </summary>
        /// <param name="control"></param>
        /// <param name="bitmap"></param>
        public static void CreateControlRegion(Control control, Bitmap bitmap)
        {
            // Null arguments are ignored, and controls other than Form or Button are only resized.
            if (control == null || bitmap == null)
                return;

            control.Width = bitmap.Width;
            control.Height = bitmap.Height;

            if (control is Form)
            {
                Form form = (Form)control;
                form.Width = control.Width;
                form.Height = control.Height;

                form.FormBorderStyle = FormBorderStyle.None;
                form.BackgroundImage = bitmap;

                GraphicsPath path = CalculateControlGraphicsPath(bitmap);

                form.Region = new Region(path);
            }
            else if (control is Button)
            {
                Button btn = (Button)control;

                btn.Text = "";
                btn.Cursor = Cursors.Hand;

                btn.BackgroundImage = bitmap;

                GraphicsPath path = CalculateControlGraphicsPath(bitmap);

                btn.Region = new Region(path);
            }
        }

        /// <summary>
        /// The top-left pixel's colour is taken as the transparent key, so the bitmap needs
        /// background there. Each row is scanned for runs of other colours, and each run becomes a
        /// rectangle one pixel high; their union is the shape. Example: a width-5 row reading key,
        /// A, A, key, B gives rectangles at column 1 width 2 and column 4 width 1.
        /// </summary>
        private static GraphicsPath CalculateControlGraphicsPath(Bitmap bitmap)
        {
            GraphicsPath graphicsPath = new GraphicsPath();

            Color colorTransparent = bitmap.GetPixel(0, 0);

            int colOpaquePixel = 0;
            for (int row = 0; row < bitmap.Height; row++)
            {
                colOpaquePixel = 0;
                for (int col = 0; col < bitmap.Width; col++)
                {
                    if (bitmap.GetPixel(col, row) != colorTransparent)
                    {
                        colOpaquePixel = col;
                        int colNext = col;
                        for (colNext = colOpaquePixel; colNext < bitmap.Width; colNext++)
                            if (bitmap.GetPixel(colNext, row) == colorTransparent)
                                break;

                        graphicsPath.AddRectangle(new Rectangle(colOpaquePixel, row, colNext - colOpaquePixel, 1));
                        // Jumping to the run's end skips pixels already covered. The loop
                        // increment then steps past the key pixel that ended the run, which could
                        // not start a run anyway.
                        col = colNext;
                    }
                }
            }

            return graphicsPath;
        }
        #endregion

        #region 重写的实例方法
        /// <summary>
        /// 鼠标按下事件处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left) // Start dragging
            {
                int x = -e.X;
                int y = -e.Y;
                // Example: pressing at client point (10, 20) stores (-10, -20); with the cursor
                // later at screen (300, 400) the form moves to (290, 380), keeping the grab point
                // under the cursor when the form has no border.
                mouseOffset = new Point(x, y); isMouseDown = true;
            }
        }

        /// <summary>
        /// 鼠标移动事件处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (isMouseDown) // Move form
            {
                Point mousePosition = Control.MousePosition;
                mousePosition.Offset(mouseOffset.X, mouseOffset.Y);
                Location = mousePosition;
            }
        }

        /// <summary>
        /// 鼠标提起事件处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Left) // Stop dragging
            {
                isMouseDown = false;
            }
        }
        #endregion
    }
}
