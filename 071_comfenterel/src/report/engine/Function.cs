/*
 * Base class for report functions that take a comma-separated argument list. setParameter splits
 * the argument text and turns each piece into an Expression stored in paramList. Complicated,
 * optimize, isDSFunction, addDataSet1, hasSelectOne and updateExpression first walk those
 * parameter expressions and then defer to the Node logic for the left and right children.
 * Subclasses supply calculate, which reads paramList. cs, ds and env are passed to every parameter
 * Expression when setParameter runs, so they must be assigned before it is called.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.usermodel;
using com.fenterel.report.dataset;
namespace com.fenterel.report.engine
{
	/// <summary>
	/// 所有带参数函数类的基类,如Max函数有多个参数.
	/// </summary>
	public abstract class Function : Node
	{
		/// <summary> 返回一个表达式的字符串,据此创建相应的ExpressionList实例。不同的子类返回的值不同。
		/// </summary>
		public override System.String Exp
		{
			get
			{
				// The runtime type is looked up in tFunMap and then in tDSFunMap only to name the
				// function in the error text. This getter always throws, so a subclass that can be
				// turned into script text must override Exp, as DispValue does.
				Type type = this.GetType();
				String str = (String) FunctionLib.tFunMap[ type ];
				if (str == null)
				{
					str = (String) FunctionLib.tDSFunMap[ type ];
				}
				throw new ReportError(str + "函数未实现到javascript函数的转换");
			}
			
		}
		
		//用在Expression中，看是否这个函数内部的参数含可变内容。
		public override bool Complicated
		{
			get
			{
				// Returns true as soon as one parameter expression is Complicated. Null slots,
				// which come from empty arguments, fail the is test and are skipped.
				if (paramList != null)
				{
					for (int i = 0, len = paramList.Count; i < len; i++)
					{
						Object cur = paramList[i];
						if (cur is Expression)
						{
							if (((Expression) cur).Complicated)
							{
								return true;
							}
						}
					}
				}
				return base.Complicated;
			}
		}
		
		//用于存储本Function的参数集合
		protected internal System.Collections.ArrayList paramList = new System.Collections.ArrayList(3);
		
		/// <summary> 报表格子集 
		/// </summary>
		protected internal ExtCellSet cs;

		/// <summary> 报表环境，子类在实现中会访问该变量，因此不能设为私有。
		/// </summary>
		protected internal Env env;

		/// <summary> 数据集，子类在实现中会访问该变量，因此不能设为私有。
		/// </summary>
		protected internal DataSet ds;

		/// <summary> Node类各子类都需实现的计算方法
		/// </summary>
		public abstract override System.Object calculate();
		
		/// <summary> 该属性表示Function是动态的还是静态的，Function类要重写此方法
		/// </summary>
		///<returns>恒返回false
		///</returns>
		protected internal override bool Extended
		{
			get
			{
				return false;
			}
		}
		
		public Function()
		{
		}

		/// <summary>复杂函数在解析时先用此方法设置参数，将参数存入paramList列表中
		/// </summary>
		public virtual void  setParameter(System.String paramStr)
		{
			// Each token that is empty after trimming is stored as null, which keeps the positions
			// of the arguments. Such a slot still counts in paramList.Count, so calculate
			// implementations must check each parameter for null.
			ArgumentTokenizer tokenizer = new ArgumentTokenizer(paramStr == null ? null : paramStr.Trim(), ',');
			while (tokenizer.hasMoreElements())
			{
				System.String param = tokenizer.nextToken().Trim();
				Expression s = null;
				if (param.Length > 0)
				{
					s = new Expression(cs, ds, env, param);
				}
				paramList.Add(s);
			}
		}
		
		/// <summary> 当前Node结点允许左右结点优化的情况下，对左右子结点进行优化。
		/// <returns>子类为了优化而创建的实例。
		/// </returns>
		/// </summary>
		protected internal override Node optimize()
		{
			// This applies the same folding as Node.optimize and extends it to the parameters. The
			// function collapses into a Constant holding its calculate result only when every
			// child is constant, every non-null parameter is a constant expression and
			// canOptimized allows it.
			bool allConstant = true;
			if (left != null)
			{
				left = left.optimize();
				if (!(left is Constant))
					allConstant = false;
			}
			if (right != null)
			{
				right = right.optimize();
				if (!(right is Constant))
					allConstant = false;
			}
			if (paramList != null)
			{
				for (int i = 0, len = paramList.Count; i < len; i++)
				{
					// The cast relies on paramList holding only Expression instances or null,
					// which is how setParameter fills it.
					Expression e = (Expression) paramList[i];
					if (e != null)
					{
						// The return value of e.optimize() is discarded, so the same Expression
						// object stays in paramList.
						e.optimize();
						if (!e.ConstantExpression)
							allConstant = false;
					}
				}
			}
			if (allConstant && canOptimized())
			{
				// calculate is evaluated once, here during optimization, and its result replaces
				// this node in the tree.
				return new Constant(calculate());
			}
			else
			{
				return this;
			}
		}
		
		/// <summary> 判定是否有数据集函数
		/// <returns>有数据集函数 true
		/// </returns>
		/// <returns>无数据集函数 false
		/// </returns>
		/// </summary>
		public override bool isDSFunction()
		{
			if (paramList != null)
			{
				for (int i = 0, len = paramList.Count; i < len; i++)
				{
					Object cur = paramList[i];
					if (cur is Expression)
					{
						if (((Expression) cur).DSFunction)
						{
							return true;
						}
					}
				}
			}
			return base.isDSFunction();
		}
		
		/// <summary> 把数据集函数的数据集名字加入到数据集列表中
		/// </summary>
		/// <param name="list1">数据集列表
		/// </param>
		public override void addDataSet1(System.Collections.ArrayList list1)
		{
			// Parameter expressions add their data set names first, then the left and right
			// subtrees add theirs.
			if (paramList != null)
			{
				for (int i = 0, len = paramList.Count; i < len; i++)
				{
					Object cur = paramList[i];
					if (cur is Expression)
					{
						((Expression) cur).addDataSet1(list1);
					}
				}
			}
			base.addDataSet1(list1);
		}

		/// <summary> 是否包含SelectOne函数
		/// <returns>包含SelectOne函数 true
		/// </returns>
		/// <returns>无SelectOne函数 false
		/// </returns>
		/// </summary>
		public override bool hasSelectOne()
		{
			if (paramList != null)
			{
				for (int i = 0, len = paramList.Count; i < len; i++)
				{
					Object cur = paramList[i];
					if (cur is Expression)
					{
						if (((Expression) cur).hasSelectOne())
						{
							return true;
						}
					}
				}
			}
			return base.hasSelectOne();
		}
		
		/// <summary> 用于子报表的取值，需要替换成United变量
		/// </summary>
		public override void  updateExpression()
		{
			// Parameter expressions are rewritten before the Node children, so every nested
			// reference gets the same treatment.
			if (paramList != null)
			{
				for (int i = 0, len = paramList.Count; i < len; i++)
				{
					Object cur = paramList[i];
					if (cur is Expression)
					{
						((Expression) cur).updateExpression();
					}
				}
			}
			base.updateExpression();
		}
	}
}
