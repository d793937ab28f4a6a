/*
 * Runs a background sweep that, every 300 seconds, drops ParamsPool entries whose last access time
 * is missing or older than ParamsPool.timeOut minutes, until the static shutDown flag is set.
 */
using System;
using System.Collections;
using System.Threading;
namespace com.fenterel.report.view
{		
	/// <summary>
	/// 定时查找过期的报表参数数据
	/// </summary>
	public class CleanTimeoutParams
	{
		public CleanTimeoutParams()
		{
		}

        /// <summary>
        /// Read once per pass, so a stop takes effect only after the current sleep ends.
        /// </summary>
        public static bool shutDown = false;

        public void Run()
        {
            //报表http会话结束的时候无法清除定义中该会话所存储的参数

            while (!CleanTimeoutParams.shutDown)
            {
                try
                {
                    System.Threading.Thread.Sleep(new TimeSpan(0, 0, 300)); //停300秒
                }
                catch (Exception ex)
                {
                }

                //首先查找所有超时的
                ArrayList tmpList = new ArrayList();
                IEnumerator ir = ParamsPool.paramsHash.Keys.GetEnumerator();
                String key;
                while (ir.MoveNext())
                {
                    key = (String)ir.Current;
                    Object tmpObj = ParamsPool.paramsAccessTime[key];
                    if (tmpObj == null)
                    {
                        // A key with no recorded access time counts as expired.
                        tmpList.Add(key);
                        continue;
                    }
                    DateTime dtTmp = (DateTime)ParamsPool.paramsAccessTime[key];
                    long ltime = DateTime.Now.Ticks - dtTmp.Ticks;

                    // timeOut 30 means an age above 30 × 600,000,000 = 18,000,000,000 ticks.
                    if (ltime > ParamsPool.timeOut * TimeSpan.TicksPerMinute)
                    {//超时时间以分钟为单位
                        tmpList.Add(key);
                    }
                }

                // Removal runs in a second pass so the key collection is not changed while it is
                // being enumerated.
                for (int i = 0; i < tmpList.Count; i++)
                {
                    key = (String)tmpList[i];
                    ParamsPool.remove(key);
                }
            }
        }
	}
}
