/*
 * Implements plot. It splits the data set's current group by a select expression against a
 * sequence of cut points, optionally filtering a copy of the group first, and returns the
 * resulting subgroups. The filter, ascend and summary parameters after the second are optional.
 * Ascend defaults to false and summary to true, and each must evaluate to a boolean when given. A
 * single result is returned on its own. An empty result makes the data set's null group current
 * and returns it. Several results are returned as the list.
 */
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
using com.fenterel.report.cellset;
using com.fenterel.report.db;
using com.fenterel.report.usermodel;


namespace com.fenterel.report.engine.function
{
	/// <summary>
	/// plot函数，用于按时间分割汇总统计，格式为plot(操作对象，时间切分数列,filter,ascend,sum)。
	/// 该函数必须前面有一个group函数或上下其它注入了一个group参数。
	/// </summary>
	public class DSPlot : DSFunction
    {
        /// <summary>获得函数指向的分组Group对象</summary>
        internal virtual Group Group
        {
            get
            {
                // This reads the data set's current group, so plot works on whichever group an
                // earlier group call or injected parameter left current.
                return ds.CurrentGroup;
            }
        }

        /// <summary> 是否需要为了计算该节点对左右进行计算 </summary>
        protected internal override bool Extended
        {
            get
            {
                return true;
            }
        }

        /// <summary>是否要进行运算</summary>
        public override bool Complicated
        {
            get
            {
                return true;
            }
        }

        /// <summary> 构造函数 </summary>
        public DSPlot()
        {
        }

        /// <summary>
        /// 按plot函数的特性计算表达式的值
        /// </summary>
        public override object calculate()
        {
            int count = paramList.Count;
            if (count < 2)
            {
                throw new ReportError("plot函数参数个数至少为2");
            }

            Expression select = (Expression)paramList[0];
            Expression sortExp = (Expression)paramList[1];
            // The second parameter must evaluate to a list of cut points; any other value is
            // rejected.
            object obj = Variant2.getValue(sortExp.calculate());
            System.Collections.IList sortSeq = null;
            if (obj is System.Collections.IList)
                sortSeq = (System.Collections.IList)obj;
            else
                throw new ReportError("plot函数参数2应该为一个从小到大的完全划分数组");
                
            Expression filter = null;
            Expression ascend = null;
            Expression summary = null;
            if (count > 2)
                filter = (Expression)paramList[2];
            if (count > 3)
                ascend = (Expression)paramList[3];
            if (count > 4)
            {
                summary = (Expression)paramList[4];
            }

            Group group = this.Group;
            if (filter != null)
            {
                // Filtering works on a clone rather than on the group held as the data set's
                // current group.
                group = (Group)group.Clone();
                group.filter(filter);
            }
			
            bool _ascend = false;
            if (ascend != null)
            {
                obj = Variant2.getValue(ascend.calculate());
                if (obj is bool)
                    _ascend = (bool)obj;
                else
                    throw new ReportError("plot函数的参数4应该为布尔型");
            }

            bool _summary = true;
            if (summary != null)
            {
                obj = Variant2.getValue(summary.calculate());
                if (obj is bool)
                    _summary = (bool)obj;
                else
                    throw new ReportError("plot函数的参数5应该为布尔型");
            }

            // The select expression, cut points and both flags are all handed to the group, which
            // produces the list of subgroups.
            IList rows = group.group(select, sortSeq, _ascend, _summary);

            if (rows.Count == 1)
            {
                return rows[0];
            }
            else if (rows.Count == 0)
            {
                // The null group is made current as well as returned, so later expressions
                // evaluate against it.
                Group nullGroup = ds.NullGroup;
                ds.CurrentGroup = nullGroup;
                return nullGroup;
            }
            else
                return rows;
        }
    }
}
