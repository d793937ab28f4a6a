/*
 * Animates a loading message with cycling dots on either a Control or a ToolStripItem, driven by a
 * thread-pool timer. The Control path posts each text change to the UI thread with BeginInvoke.
 * The ToolStripItem path sets Text straight from the timer thread, after turning off cross-thread
 * call checks. Stop disposes the timer, whichever constructor built it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Threading.Timer;

namespace SolraDex.Framework.Util.Windows
{
    /// <summary>
    /// 加载过程显示
    /// </summary>
    public class LoadingTip
    {
        private Timer m_tmTimer = null;
        private string m_strTipInfo = string.Empty;
        private long m_lgInterval = 1000;
        private Control m_ctObject = null;
        /// <summary>
        /// Each constructor sets only one of m_ctObject and m_tsObject; the other stays null.
        /// </summary>
        private ToolStripItem m_tsObject = null;

        public LoadingTip(Control p_ctObject, long p_lgInterval, string p_strTipInfo)
        {
            this.m_ctObject = p_ctObject;
            this.m_lgInterval = p_lgInterval;
            this.m_strTipInfo = p_strTipInfo;
            this.m_ctObject.Text = this.m_strTipInfo;
            this.m_tmTimer = new Timer(
                (object d) =>
                {
                    // BeginInvoke throws InvalidOperationException when the control has no handle
                    // or is disposed; that tick is skipped.
                    try
                    {
                        this.m_ctObject.BeginInvoke((MethodInvoker)delegate
                        {
                            if (this.m_ctObject.Text == (this.m_strTipInfo + "..."))
                            {
                                this.m_ctObject.Text = this.m_strTipInfo;
                            }
                            else
                            {
                                this.m_ctObject.Text = this.m_ctObject.Text + ".";
                            }
                        });
                    }
                    catch (InvalidOperationException)
                    {
                    }
                },
                null, 0, this.m_lgInterval);
        }

        public LoadingTip(ToolStripItem p_tsObject, long p_lgInterval, string p_strTipInfo)
        {
            // This property is static, so the check is turned off for every control in the
            // process, not just this item.
            Control.CheckForIllegalCrossThreadCalls = false;
            this.m_tsObject = p_tsObject;
            this.m_lgInterval = p_lgInterval;
            this.m_strTipInfo = p_strTipInfo;
            this.m_tsObject.Text = this.m_strTipInfo;
            this.m_tmTimer = new Timer(
                (object d) =>
                {
                    // Same cycle as the Control path: tip, then one, two and three dots, then back
                    // to the tip.
                    if (this.m_tsObject.Text == (this.m_strTipInfo + "..."))
                    {
                        this.m_tsObject.Text = this.m_strTipInfo;
                    }
                    else
                    {
                        this.m_tsObject.Text = this.m_tsObject.Text + ".";
                    }
                },
                null, 0, this.m_lgInterval);
        }

        /// <summary>
        /// A tick that has already begun can still finish after Dispose.
        /// </summary>
        public void Stop()
        {
            this.m_tmTimer.Dispose();
        }
    }
}
