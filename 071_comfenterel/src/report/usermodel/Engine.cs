/*
 * Runs a report calculation with admission control. calc first waits for any BlockingThread left
 * by an earlier out-of-memory failure. For reports with datasets it checks the ExtCellSet
 * instance, then admits big and normal reports through separate counters guarded by BIG_LOCK and
 * NORMAL_LOCK, using Monitor.Wait and Pulse, and throws when too many callers are already waiting.
 * calc1 does the work itself: read the definition, calculate, and write a Report. Every admitted
 * call releases its slot in a finally block, so the counters stay balanced when calc1 fails.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.engine;

namespace com.fenterel.report.usermodel
{
    public class Engine
    {
		/// <summary>
		/// Guarded by BIG_LOCK. With bigMax 1 and bigWaitMax 0, a second big report arriving while
		/// one runs is rejected at once instead of waiting.
		/// </summary>
		internal static int bigCount = 0;
		internal static int bigWaitCount = 0;
    	internal static int bigMax = 1;
    	internal static int bigWaitMax = 0;
    	
		internal static int count = 0;
		internal static int waitCount = 0;
    	/// <summary>
    	/// int.MaxValue, so normal reports are in effect not limited until
    	/// MaxConcurrentForNormalReport is set.
    	/// </summary>
    	internal static int max = 2147483647;
    	internal static int waitMax = 0;
    	
        internal static object BIG_LOCK = new Object ();
        internal static object NORMAL_LOCK = new Object ();
        
	    /// <summary>
	    /// Volatile because calc reads these fields without taking a lock.
	    /// </summary>
	    internal volatile static int maxWaitTimeWhenOutOfMemory = 5;
	    internal volatile static SupportClass.ThreadClass blockingThread = null;

        private const int CDT_EXP = 4102;

		// 设置计算时最大并发数
    	public static int MaxConcurrentForBigReport
    	{
    	   // The setters write without locking; the new limit applies at the next admission check.
    	   set
    	   {
    	       bigMax = value;
    	   }
    	}

    	public static int MaxWaitForBigReport
    	{
    	   set
    	   {
    	       bigWaitMax = value;
    	   }
    	}
    	
    	public static int MaxConcurrentForNormalReport
    	{
    	   set
    	   {
    	       max = value;
    	   }
    	}

    	public static int MaxWaitForNormalReport
    	{
    	   set
    	   {
    	       waitMax = value;
    	   }
    	}
    	
    	public static int MaxWaitTimeWhenOutOfMemory
    	{
    	   set
    	   {
    	       maxWaitTimeWhenOutOfMemory = value;
    	   }
    	}
    	
        private ReportDefine rDef;
        private ExtCellSet ecs;

        public Engine(Env env)
        {
            Logger.debug("开始运算报表，首先取数......");
            rDef = env.ReportDefine;
            ecs = new ExtCellSet(env);
        }
        
        public virtual object calcExp(String exp, String dsName, Env env) {
            // Prepares ecs from the report definition, then evaluates exp against the named
            // dataset.
            CalcRpt.prepareCalculate(env.ReportDefine, true, ecs);
            com.fenterel.report.dataset.DataSet ds = env.getDataSet(dsName);
            Expression e = new Expression(ecs, ds, exp);
            return e.calculate();
        }

        public virtual Report calc()
        {
			// Copied to a local so a BlockingThread that clears the field between the check and
			// Join cannot cause a null dereference.
			SupportClass.ThreadClass bThread = blockingThread;
			if(bThread != null) {
				try	{
				    bThread.Join();
			    } catch (System.Threading.ThreadInterruptedException ie) {
			    }
			}
        	Report r;
            if ( rDef.dsc.DataSetNames.Length > 0 )
            {
            	ExtCellSet iv = ExtCellSet.getInstance ();
	            // Calculation is refused when getInstance returns null or checkExpiration fails.
	            if ( iv == null || !iv.checkExpiration () )
	            {
	                throw new SystemException("在类路径中未找到授权文件或授权文件已过期");            
	            }
            	if (iv.Version == 0)
				{
					// In this branch calc1 runs while NORMAL_LOCK is held, so such calculations
					// run one at a time and also block normal-report admission until they finish.
					lock (NORMAL_LOCK)
					{
               			r = calc1();
               		}

            	} else 
            	if (rDef.BigReport)
            	{
					lock (BIG_LOCK)
					{
		                // The while loop re-tests after each wake-up because Pulse wakes one
		                // waiter and the slot may be taken again. Example with bigMax 1 and
		                // bigWaitMax 1: the first caller runs, the second waits, and the third
		                // throws.
		                while (bigCount >= bigMax)
		                {
		                    if (bigWaitCount >= bigWaitMax)
		                        throw new SystemException("大报表等待线程超出设定值: " + bigWaitMax);
		                    bigWaitCount++;
		                    try
		                    {
								System.Threading.Monitor.Wait(BIG_LOCK);
		                    }
		                    catch (System.Threading.ThreadInterruptedException ie)
		                    {
		                    }
		                    // Runs after the wait ends, including when the wait was interrupted,
		                    // so waiting callers are counted correctly.
		                    bigWaitCount--;
		                }
		                bigCount++;
	                }
  	              
	                // calc1 runs outside the lock, so other callers can enter and queue while it
	                // runs.
	                try
	                {
	                    r = calc1();
	                }
	                catch (OutOfMemoryException oe)
	                {
	                    System.GC.Collect();
	                    System.GC.Collect();
	                    System.GC.Collect();
	                    System.GC.Collect();
	                    System.GC.Collect();
	                     
	                    // Publishing this thread makes later calc calls Join it, which holds new
	                    // calculations back until it finishes.
	                    SupportClass.ThreadClass tmpThread = new BlockingThread(this);
	                    blockingThread = tmpThread;
	                    tmpThread.Start();
	                    throw new SystemException("内存占用太多，无法正常计算报表");
	                }
	                finally
	                {
					    lock (BIG_LOCK)
					    {
		                    // Frees the slot and wakes one waiter, whether calc1 succeeded or
		                    // threw.
		                    bigCount--;
		                    System.Threading.Monitor.Pulse(BIG_LOCK);
	                    }
	                }
            	} else 
            	{
					lock (NORMAL_LOCK)
					{
		                while (count >= max)
		                {
		                    if (waitCount >= waitMax)
		                        throw new SystemException("普通报表等待线程超出设定值: " + waitMax);
		                    waitCount++;
		                    try
		                    {
		                        System.Threading.Monitor.Wait(NORMAL_LOCK);
		                    }
		                    catch (System.Threading.ThreadInterruptedException ie)
		                    {
		                    }
		                    waitCount--;
		                }
		                count++;
		            }
		                
	                try
	                {
	                    r = calc1();
	                }
	                catch (OutOfMemoryException oe)
	                {
	                    System.GC.Collect();
	                    System.GC.Collect();
	                    System.GC.Collect();
	                    System.GC.Collect();
	                    System.GC.Collect();
	                    
	                    SupportClass.ThreadClass tmpThread = new BlockingThread(this);
	                    blockingThread = tmpThread;
	                    tmpThread.Start();
	                    throw new SystemException("内存占用太多，无法正常计算报表");
	                }
					finally
					{
					    lock (NORMAL_LOCK)
					    {
		                    count--;
		                    System.Threading.Monitor.Pulse(NORMAL_LOCK);
		                }
	                }
	          }
            } else
			{
				// Without datasets, a "$$$" marker in cell (1,1) is blanked. Each CDT_EXP
				// expression in rows 2..RowCount-1 and columns 1..ColCount-1 then has "select"
				// replaced, through Sentence.replace with argument 1, by the string getString
				// builds.
				object cval = rDef.getValue (1, 1);
				if(cval!=null && cval.ToString().Equals("$$$"))
				{
				    rDef.setValue( 1, 1, " ");
				    String selectStr = getString ("&}TaSa", -2);
				    int rowCount = rDef.RowCount;
				    int colCount = rDef.ColCount;
				    for (int i = 2; i < rowCount; i++) {
				    	for (int j = 1; j < colCount; j++) {

							string exp = rDef.getExp (i, j, CDT_EXP) as String;
							if (exp == null)
								continue;
							exp = Sentence.replace (exp, "select", selectStr, 1);
							rDef.setExp (i, j, CDT_EXP, exp );

				        } 
				    } 
				
				}
                r = calc1();
			}
            
            return r;
        }

        private Report calc1()
        {
            // Order matters: read the definition, calculate, optionally clear datasets, then
            // write; a null write result yields a null Report.
            ecs.read(rDef.cs);
            CalcRpt.calcRpt(rDef, ecs.Env.CoverUserDataSet, ecs);

        	//如果是交互后重新生成的数据集，则要清除，否则可能造成矛盾
        	if (!ecs.Input){
        		Env env = ecs.Env;
        		// Skipped when ecs.Input is set; otherwise the environment's dataset map is
        		// emptied after calculation.
        		env.DataSetsMap.Clear();
        	}
        	
            com.fenterel.report.cellset.CellSet cs1 = ecs.write();
            if ( cs1 == null )
            {
                return null;
            }
            Report re = new Report( cs1 );
            Logger.debug("计算结束：");
            return re;
        }

        internal class BlockingThread : SupportClass.ThreadClass
        {
            private void  InitBlock(Engine enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            private Engine enclosingInstance;
            public Engine Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
                
            }
            public BlockingThread(Engine enclosingInstance)
            {
                InitBlock(enclosingInstance);
            }
            override public void  Run()
            {
                try
                {
                    SupportClass.ThreadClass.Current();
                    // The TimeSpan counts ticks of 100 ns, so 10000 ticks are 1 ms. The default of
                    // 5 therefore gives a 5 ms pause before blockingThread is cleared.
                    System.Threading.Thread.Sleep(new TimeSpan(10000L * maxWaitTimeWhenOutOfMemory));
                    blockingThread = null;
                }
                catch (System.Threading.ThreadInterruptedException e)
                {
                }

            }
        }

        private string getString(string s, int d)
        {
            // Shifts every character's code by d. Example: 'c' with d = -2 becomes 'a'.
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                sb.Append((char)(s[i] + d));
            }
            return sb.ToString();
        }
    }
}
