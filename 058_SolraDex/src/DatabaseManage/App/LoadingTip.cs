/*
 * Animates a loading message on a WinForms control by adding dots on a thread-pool timer. The
 * constructor shows the bare tip, then starts a timer that ticks at once and then every interval.
 * Each tick posts the text change to the control's UI thread, so the text cycles from the tip
 * through one, two and three dots and back. Stop disposes the timer and leaves the last text
 * showing.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Timer = System.Threading.Timer;

namespace DatabaseManage.App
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

        public LoadingTip(Control p_ctObject, long p_lgInterval, string p_strTipInfo)
        {
            this.m_ctObject = p_ctObject;
            this.m_lgInterval = p_lgInterval;
            this.m_strTipInfo = p_strTipInfo;
            this.m_ctObject.Text = this.m_strTipInfo;
            this.m_tmTimer = new Timer(
                (object d) =>
                {
                    try
                    {
                        // Timer callbacks run on pool threads, so the change is posted to the UI
                        // thread; BeginInvoke returns without waiting.
                        this.m_ctObject.BeginInvoke((MethodInvoker)delegate
                        {
                            // With tip "Loading", ticks give "Loading.", "Loading..", "Loading..."
                            // and then "Loading" again.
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
                        // The control has no handle yet or has been disposed; this tick is skipped.
                    }
                },
                null, 0, this.m_lgInterval);
        }

        public void Stop()
        {
            this.m_tmTimer.Dispose();
        }
    }
}
