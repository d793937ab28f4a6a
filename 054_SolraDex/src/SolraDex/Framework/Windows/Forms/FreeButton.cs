/*
 * Makes a Label act as an image button by swapping its Image property on enabled, hover, press and
 * leave events. The four state images live in fields that the properties set. NormalImage is both
 * the starting picture and the one restored on leave or re-enable. The hover and pressed images
 * are shown only when non-null, but the disabled image is assigned even when null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SolraDex.Framework.Windows.Forms
{
    /// <summary>
    /// 图形化按钮
    /// </summary>
    [ToolboxBitmapAttribute(typeof(FreeButton), "Resources.FreeButton.bmp")]
    public class FreeButton : Label
    {
        #region 变量
        private Image _normalImage = null;
        private Image _mouseOverImage = null;
        private Image _pressedImage = null;
        private Image _disabledImage = null;

        private bool _disabled = false;        
        #endregion

        #region 构造方法
        /// <summary>
        /// 初始化FreeButton类的新实例。
        /// </summary>
        public FreeButton()
        {
            // A transparent background lets the parent show through around non-rectangular images,
            // and turning AutoSize off keeps the designer-set size instead of fitting the label to
            // its contents.
            BackColor = Color.Transparent;
            AutoSize = false;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 正常显示图形
        /// </summary>
        public Image NormalImage
        {
            // Setting it shows the image at once. The getter returns whatever Image currently
            // shows, so after a hover or press it yields that state's picture rather than the
            // stored normal one.
            set
            {
                Image = value;
                _normalImage = value;
            }
            get { return Image; }
        }

        /// <summary>
        /// 鼠标悬停时图形
        /// </summary>
        public Image MouseOverImage
        {
            set { _mouseOverImage = value; }
            get { return _mouseOverImage; }
        }

        /// <summary>
        /// 按下时图形
        /// </summary>
        public Image PressedImage
        {
            set { _pressedImage = value; }
            get { return _pressedImage; }
        }

        /// <summary>
        /// 不可用时图形
        /// </summary>
        public Image DisabledImage
        {
            set { _disabledImage = value; }
            get { return _disabledImage; }
        }
        #endregion        

        #region 重写的实例方法
        /// <summary>
        /// 启用状态改变事件
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            if (!Enabled)
            {
                _disabled = true;
                // If no disabled image was set, the button shows no picture while disabled.
                Image = _disabledImage;
            }
            else
            {
                _disabled = false;
                Image = _normalImage;
            }
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_mouseOverImage != null)
            {
                // No mouse-up override exists, so a pressed image stays until the next move (which
                // shows the hover image if set) or the pointer leaves.
                Image = _mouseOverImage;
            }
        }

        /// <summary>
        /// 鼠标离开事件
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (_normalImage != null)
            {
                Image = _normalImage;
            }
        }

        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (_pressedImage != null)
            {
                Image = _pressedImage;
            }
        }
        #endregion
    }
}
