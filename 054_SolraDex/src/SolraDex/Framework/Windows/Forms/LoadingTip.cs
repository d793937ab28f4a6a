/*
 * Animates a waiting message on a control or tool-strip item. Each tick of a thread-pool timer
 * appends one dot, and the text wraps back to the bare message after three dots. The constructor
 * shows the message and starts the timer immediately.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Timer = System.Threading.Timer;

namespace SolraDex.Framework.Windows.Forms
{
    /// <summary>
    /// 装载提示类
    /// </summary>
    public class LoadingTip
    {
        private Timer m_tmTimer = null;
        private string m_strTipInfo = string.Empty;
        private long m_lgInterval = 1000;
        private Control m_ctObject = null;
        private ToolStripItem m_tsObject = null;

        #region 构造方法
        /// <summary>
        /// 初始化LoadingTip类的新实例。
        /// </summary>
        /// <param name="p_ctObject">控件</param>
        /// <param name="p_lgInterval">间隔时间</param>
        /// <param name="p_strTipInfo">提示信息</param>
        public LoadingTip(Control p_ctObject, long p_lgInterval, string p_strTipInfo)
        {
            // Timer callbacks run on thread-pool threads and post the Text update to the
            // control's own thread.
            m_ctObject = p_ctObject;
            m_lgInterval = p_lgInterval;
            m_strTipInfo = p_strTipInfo;

            m_ctObject.Text = m_strTipInfo;

            // A due time of 0 adds the first dot at once, then one every p_lgInterval
            // milliseconds: "Loading" becomes "Loading.", "Loading..", "Loading..." and then
            // "Loading" again.
            m_tmTimer = new Timer(new TimerCallback((param) =>
            {
                try
                {
                    m_ctObject.BeginInvoke(new MethodInvoker(() =>
                    {
                        // The reset needs an exact match with three dots, so if other code changes
                        // Text, dots keep being appended to that new text.
                        if (m_ctObject.Text == m_strTipInfo + "...")
                        {
                            m_ctObject.Text = m_strTipInfo;
                        }
                        else
                        {
                            m_ctObject.Text = m_ctObject.Text + ".";
                        }
                    }));
                }
                catch (InvalidOperationException)
                {
                    // The control has no handle yet or has been disposed; skip this tick.
                }
            }), null, 0, m_lgInterval);
        }

        /// <summary>
        /// 初始化LoadingTip类的新实例。
        /// </summary>
        /// <param name="p_tsObject">Tools Strip控件</param>
        /// <param name="p_lgInterval">间隔时间</param>
        /// <param name="p_strTipInfo">提示信息</param>
        public LoadingTip(ToolStripItem p_tsObject, long p_lgInterval, string p_strTipInfo)
        {
            // This static setting turns off the cross-thread check for every control in the
            // process, which lets the timer below set the item's Text directly from thread-pool
            // threads.
            Control.CheckForIllegalCrossThreadCalls = false;

            m_tsObject = p_tsObject;
            m_lgInterval = p_lgInterval;
            m_strTipInfo = p_strTipInfo;

            m_tsObject.Text = m_strTipInfo;

            m_tmTimer = new Timer(new TimerCallback((param) =>
            {
                if (m_tsObject.Text == m_strTipInfo + "...")
                {
                    m_tsObject.Text = m_strTipInfo;
                }
                else
                {
                    m_tsObject.Text = m_tsObject.Text + ".";
                }
            }), null, 0, m_lgInterval);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 释放提示 
        /// </summary>
        public void Stop()
        {
            // Disposing the timer ends the ticks but does not restore the text, so callers set any
            // final text themselves.
            m_tmTimer.Dispose();
        }
        #endregion
    }
}
