/*
 * Abstract node of a parsed calculation tree. Each node has an optional left and right child and a
 * priority that the parser uses to arrange operators. The constants rank operators from assignment
 * (0) up to plain operands (15), and InBrackets raises a node by 16 for each bracket level. The
 * tree walks (Extended, Complicated, optimize, isDSFunction, addDataSet1, hasSelectOne,
 * updateExpression) all recurse left, then right. Subclasses override them to add their own
 * children or to give a leaf's answer. optimize folds constant subtrees into Constant nodes by
 * calling calculate.
 */
using System;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
using com.fenterel.report.usermodel;
using System.Collections;
namespace com.fenterel.report.engine
{
	
	/// <summary>
	/// Node是处理计算项中一个结点的类的基类.Node类派生出三个类：
	/// CellBaseValue、Constant和Expression。对于一个结点，它可能是一个基础格值（格值类型），
	/// 也可能是一个常数（常数类型），而基础格值和常数都分别派生出各自不同数据类型的类，
	/// 因此Node的直接子类有三个：CellDoubleValue, ConstDouble, ExpressionList、Expression。
	/// Node类提供运算符的优先级设定和方法。所有计算项的树的结点都是Node类的非空实例。
	/// </summary>
	public abstract class Node
	{
		/// <summary>表达式中带"="的运算符 的优先级。
		/// </summary>
		public const int PRI_ASS = 0;
		/// <summary>表达式中","运算符的优先级。
		/// </summary>
		public const int PRI_CON = 1;
		/// <summary>表达式中":"运算符的优先级。
		/// </summary>
		public const int PRI_TO = 1;
		/// <summary>表达式中";"运算符的优先级。
		/// </summary>
		public const int PRI_LINK = 1;
		/// <summary>表达式中"||"运算符的优先级。
		/// </summary>
		public const int PRI_OR = 2;
		/// <summary>表达式中"&&"运算符的优先级。
		/// </summary>
		public const int PRI_AND = 3;
		/// <summary>表达式中"|"运算符的级别。
		/// </summary>
		public const int PRI_BOR = 4;
		
		/// <summary>表达式中"^"运算符的优先级。
		/// </summary>
		public const int PRI_BXOR = 5;
		
		/// <summary>表达式中"&"运算符的优先级。
		/// </summary>
		public const int PRI_BAND = 6;
		
		/// <summary>表达式中"in"运算符的优先级。
		/// </summary>
		public const int PRI_IN = 7;
		
		/// <summary>表达式中"=="运算符的优先级。
		/// </summary>
		public const int PRI_EQ = 7;
		
		/// <summary>表达式中"!="运算符的优先级。
		/// </summary>
		public const int PRI_NEQ = 7;
		
		/// <summary>表达式中">"运算符的优先级。
		/// </summary>
		public const int PRI_GT = 8;
		
		/// <summary>表达式中"<"运算符的优先级。
		/// </summary>
		public const int PRI_SL = 8;
		
		/// <summary>表达式中">="运算符的优先级。
		/// </summary>
		public const int PRI_NGT = 8;
		
		/// <summary>表达式中"<="运算符的优先级。
		/// </summary>
		public const int PRI_NSL = 8;
		
		/// <summary>表达式中"like"运算符的优先级。
		/// </summary>
		public const int PRI_LIKE = 8;
		
		/// <summary>表达式中"<<"、">>"运算符的优先级。
		/// </summary>
		public const int PRI_SHIFT = 9;
		
		/// <summary>表达式中"+"运算符的优先级。
		/// </summary>
		public const int PRI_ADD = 10;
		/// <summary>表达式中"-"运算符的优先级。
		/// </summary>
		public const int PRI_SUB = 10;
		
		/// <summary>表达式中"*"运算符的优先级。
		/// </summary>
		public const int PRI_MUL = 11;
		/// <summary>表达式中"/"运算符的优先级。
		/// </summary>
		public const int PRI_DIV = 11;
		/// <summary>表达式中"%"运算符的优先级。
		/// </summary>
		public const int PRI_MOD = 11;
		
		/// <summary>表达式中"new"运算符的优先级。
		/// </summary>
		public const int PRI_NEW = 12;
		
		/// <summary>表达式中"！"运算符的优先级。
		/// </summary>
		public const int PRI_NOT = 13;
		/// <summary>表达式中"&"运算符的优先级。
		/// </summary>
		public const int PRI_ADR = 13;
		
		/// <summary>表达式中"--A"\"++A"运算符的优先级。
		/// </summary>
		public const int PRI_PRF = 14;
		/// <summary>表达式中"A--"\"A++"运算符的优先级。
		/// </summary>
		public const int PRI_SUF = 14;
		
		/// <summary>表达式中作为操作数的数字的优先级（优先级的最大值）。
		/// </summary>
		public const int PRI_NUM = 15;
		
		///<summary>表达式括号的优先级。
		///</summary>
		public const int PRI_BRK = 16;
		
		/// <summary>结点的优先级
		/// </summary>
		protected internal int priority;
		
		/// <summary>该属性用于标识结点的优先级别。
		/// </summary>
		virtual public int InBrackets
		{
			set
			{
				// Adds value × PRI_BRK (16) to the priority. Because 16 is above PRI_NUM (15), one
				// bracket level lifts a "+" node from 10 to 26, above any unbracketed node. The
				// setter adds rather than assigns, so setting it twice adds the bonus twice.
				priority += value * PRI_BRK;
			}
			
		}
		
		/// <summary>返回该结点左侧的非空子结点.
		/// </summary>
		virtual public Node Left
		{
			get
			{
				return left;
			}
			
            set
            {
                this.left = value;
            }
		}
		
		/// <summary>返回该结点右侧的非空子结点.
		/// </summary>
		virtual public Node Right
		{
			get
			{
				return right;
			}
			
            set
            {
                this.right = value;
            }
		}

		/// <summary>返回该结点的优先级
		/// </summary>
		public virtual int Priority
		{
			get
			{
				return priority;
			}
		}

		/// <summary>该属性用于测试指定结点是否是运算符。目前双目运算，在解析表达式树的时候返回为true
		/// </summary>
		virtual public bool Operator
		{
			// Defaults to false; only operator subclasses that override this report true.
			get
			{
				return false;
			}
		}

		/// <summary>判断该结点是否为动态表达式，默认情况下，左右子结点都不是动态表达式，返回值为false(静态)。
		/// Node的子类根据自己特点需重写此方法
		/// <returns>返回false/true
		/// </returns>
		/// </summary>
		protected internal virtual bool Extended
		{
			get
			{
				// A node is dynamic if either child is. The left child is checked first, and a
				// missing child counts as static.
				if (left != null && left.Extended)
				{
					return true;
				}
				else if (right != null && right.Extended)
				{
					return true;
				}
				else
					return false;
			}
		}

		/// <summary>判断该结点是否包含动；基于动态函数的基础结点（如CellDoubleValue、SelectOne、SelectTwo）自己来判断
		/// </summary> 
		public virtual bool Complicated
		{
			get
			{
				// Stops at the first Complicated child, checking left before right. A leaf with no
				// children is not Complicated unless it overrides this.
				if (left != null)
				{
					if (left.Complicated)
					{
						return true;
					}
				}
				if (right != null)
				{
					if (right.Complicated)
					{
						return true;
					}
				}
				return false;
			}
		}
		
		/// <summary>该属性为左结点
		/// </summary>
		protected internal Node left;
		
		/// <summary>该属性为右结点
		/// </summary>
		protected internal Node right;
		
		/// <summary>返回一个表达式的字符串,据此创建相应的ExpressionList实例。
		/// 不同的子类返回的值不同。
		/// </summary>
		///<returns>方法返回Node子类实例规则表达式
		/// </returns>
		public abstract System.String Exp
		{
			get;
				
		}

		/// <summary>Node各子类需要实现的方法.
		/// </summary>
		public abstract System.Object calculate();
		
		/// <summary> 构造函数.将成员对象初始化.
		/// </summary>
		protected internal Node()
		{
			// Every node starts at PRI_NUM, the rank of a plain operand. A node that never sets
			// its own priority therefore binds tighter than any operator.
			priority = PRI_NUM;
		}
		
		///<summary>分析一个结点是否可优化,默认都可优化，只有Expression子类需要覆盖该方法，因为Expression
		///中有可能会引用动态格子，从而导致无法进行优化。
		///</summary>
		protected internal virtual bool canOptimized()
		{
			// Allows folding by default. optimize consults this only after it has confirmed that
			// all children are constant.
			return true;
		}

		/// <summary>返回一个常数型或引用型实例。
		/// </summary>
		protected internal virtual Node optimize()
		{
			// Example: for 2+3, both children optimize to Constant, so allConstant stays true and
			// canOptimized is true. The node is then replaced by a Constant built from whatever
			// calculate returns, here 5. Children are reassigned in place, so optimized subtrees
			// stay in the tree even when this node itself is kept. A leaf with no children keeps
			// allConstant true and, unless it overrides this method, folds into a Constant of its
			// own value.
			bool allConstant = true;
			if (left != null) //对左结点进行优化操作
			{
				left = left.optimize();
				if (!(left is Constant))
				{
					allConstant = false;
				}
			}
			if (right != null) //对右结点进行优化操作
			{
				right = right.optimize();
				if (!(right is Constant))
				{
					allConstant = false;
				}
			}
			if (allConstant && canOptimized())
			{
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
		public virtual bool isDSFunction()
		{
			// Returns true if any node in either subtree contains a data-set function. Leaves
			// return false unless they override this.
			if (left != null)
			{
				if (left.isDSFunction())
				{
					return true;
				}
			}
			if (right != null)
			{
				if (right.isDSFunction())
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary> 把数据集函数的数据集名字加入到数据集列表中
		/// </summary>
		/// <param name="list1">数据集列表
		/// </param>
		public virtual void addDataSet1(System.Collections.ArrayList list1)
		{
			// The left subtree is visited before the right, so names are appended in left-to-right
			// order.
			if (left != null)
			{
				left.addDataSet1(list1);
			}
			if (right != null)
			{
				right.addDataSet1(list1);
			}
		}

		/// <summary> 是否包含SelectOne函数
		/// <returns>包含SelectOne函数 true
		/// </returns>
		/// <returns>无SelectOne函数 false
		/// </returns>
		/// </summary>
		public virtual bool hasSelectOne()
		{
			if (left != null)
			{
				if (left.hasSelectOne())
				{
					return true;
				}
			}
			if (right != null)
			{
				if (right.hasSelectOne())
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary> 用于子报表的取值，需要替换成United变量
		/// </summary>
		public virtual void  updateExpression()
		{
			// Node itself changes nothing. This pass only carries the call into both subtrees so
			// that overriding subclasses in them are reached.
			if (left != null)
			{
				left.updateExpression();
			}
			if (right != null)
			{
				right.updateExpression();
			}
		}
	}
}
