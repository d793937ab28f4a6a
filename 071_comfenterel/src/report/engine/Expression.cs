/*
 * Parses an expression string into a tree of Node objects once, in the constructor, then evaluates
 * or inspects that tree on request. create walks the text with the cursor location and handles
 * parentheses and operator characters itself. It hands every other token to createNode, which
 * turns it into a constant, keyword operator, cell-set variable, dataset column or function;
 * createDSNode resolves dataset columns and dataset functions. Each new node is placed in the tree
 * by priority, preNode lets '[' and '.' be read by context, and the finished tree is optimized.
 * ReportError messages from parsing and evaluation get the expression text as a prefix.
 */
using System;
using System.Collections;
using com.fenterel.bases.util;
using com.fenterel.report.dataset;
using com.fenterel.report.usermodel;
using com.fenterel.report.engine.operators;
using com.fenterel.report.engine.function;

namespace com.fenterel.report.engine
{

	/// <summary>  
	/// 计算表达式
	/// <p><pre>
	/// &lt;param&gt;ok&lt;/param&gt;参数，逗号分隔
	/// &lt;pos&gt;$a1&lt;/pos&gt;
	///	&lt;year&gt;1999&lt;/year&gt;字符串组，逗号分隔
	///	&lt;ds&gt;1&lt;/ds&gt;结果集序号 （变量代替数据集）或序号
	///	运算符(优先级) +(1) -(1) *(0) /(0)  </pre></p>
	/// </summary>
	public class Expression
	{
		/// <summary> 常量表达式。
		/// 如果表达式只是一个常量，没有变量且不引用任何格子，数据集及组，就是常量表达式
		/// </summary>
		public virtual bool ConstantExpression
		{
			get
			{
				// Group.filter, sort and group use this to skip work; only the root node's type is
				// checked.
				return (home is Constant);
			}
			
		}
		/// <summary> 表达式的根节点
		/// </summary>
		/// <returns> Node
		/// </returns>
		public virtual Node Home
		{
			get
			{
				return home;
			}
			
		}
		/// <summary> 返回所属的格子集
		/// </summary>
		public virtual ExtCellSet CS
		{
			get
			{
				return cs;
			}
			
		}

		private bool NextBracket
		{
			get
			{
				// Looks past whitespace from location without moving it; a '(' next means the
				// identifier just read is a function call, not a variable.
				int i=location, size=expStr.Length;
				while (i<size && Char.IsWhiteSpace(expStr[i])){ i++; }
				if (i >= size){ return false; }
				return expStr[i]=='(';
			}
			
		}
		/// <summary> 显示表达式，把带括号的原变量替换为对应格子集格子的Exp
		/// </summary>
		public virtual System.String Exp
		{
			get
			{
				try
				{
					if (home == null)
					{
						return null;
					}
					return home.Exp;
				}
				catch (CellNotSetValueException e)
				{
					throw e;
				}
				catch (GraphNotSetValueException e)
				{
					throw e;
				}
				catch (ReportError e)
				{
					// Only ReportError gets the expression text added to its message; the two
					// not-set exceptions pass through unchanged.
					e.ErrorMsg = "表达式" + expStr + "中" + e.Message;
					throw e;
				}
			}
			
		}
		/// <summary> 表达式是否引用扩展格子
		/// </summary>
		public virtual bool Extended
		{
			get
			{
				if (home == null)
				{
					return false;
				}
				return home.Extended;
			}
			
		}
		/// <summary> 表达式是否是数据集函数或 (select xx where xx)（这两种在分组以前执行）
		/// </summary>
		public virtual bool DSFunction
		{
			get
			{
				if (home == null)
				{
					return false;
				}
				return home.isDSFunction();
			}
			
		}
		/// <summary> 表达式是否复杂：以运算符或者数据集函数为对象
		/// </summary>
		public virtual bool Complicated
		{
			get
			{
				if (home == null)
				{
					return false;
				}
				return home.Complicated;
			}
			
		}
		
		protected internal string expStr;

		/// <summary>
		/// Parse cursor shared by create, createNode, scanId, scanParameter and createDSNode; each
		/// scan leaves it just past what it consumed.
		/// </summary>
		protected internal int location;

		/// <summary>
		/// Root of the parse tree; it stays null when the text holds no tokens, for example an
		/// empty or all-blank string.
		/// </summary>
		protected internal Node home;

		/// <summary>
		/// Last node created; it tells list from move or offset for '[', and a leading dot from a
		/// member access for '.'.
		/// </summary>
		protected internal Node preNode;


		/// <summary>  扫描一个标识符</summary>
		protected internal virtual System.String scanId()
		{
			// Reads up to whitespace, an operator character or a bracket. '.', ',', quotes, '#',
			// '@' and '$' are not delimiters, so "ds1.amount*2" yields "ds1.amount" and leaves
			// location on '*'.
			int size = expStr.Length, start = location;
			while (location < size)
			{
				char ch = expStr[location];
        if (char.IsWhiteSpace(ch) || ch == '+' || ch == '-' || ch == '*' || ch == '/' ||
          ch == '%' || ch == '=' || ch == '&' || ch == '|' || ch == '!' || ch == ':' ||
          ch == '>' || ch == '<' || ch == '(' || ch == ')' || ch == '[' || ch == ']' ||
          ch == '{' || ch == '}')
        {
          break;
        }
				location++;
			}
      return expStr.Substring(start, (location) - (start));
		}
		
		/// <summary>  扫描一个函数的参数列表 ，之后进入函数，利用参数列表创建节点</summary>
		protected internal virtual System.String scanParameter()
		{
			int size = expStr.Length;
			while (location < size)
			{
				char ch = expStr[location];
				if (System.Char.IsWhiteSpace(ch))
				{
					location++;
				}
				else
				{
					break;
				}
			}
			// Only whitespace may sit between a function name and its '('; anything else, or the
			// end of the text, is an error.
			if (location == size)
			{
				throw new ReportError("函数缺少参数");
			}
			char c = expStr[location];
			if (c != '(')
			{
				throw new ReportError("函数缺少参数");
			}
			// Finds the matching ')' so nested calls stay inside this argument text. For
			// "sum(a,b)+1" with location on '(', the result is "a,b" and location moves to '+'.
			int end = Sentence.scanParenthesis(expStr, location);
			if (end == - 1)
			{
				throw new ReportError("函数括号不匹配");
			}
			System.String param_Renamed = expStr.Substring(location + 1, (end) - (location + 1));
			location = end + 1;
			return param_Renamed;
		}
		
		/// <summary>  创建节点，运算符，函数，数据集函数，数值或字符串常量，变量及数据集，扩展格子变量
		/// * (date("2000-01-01"):[$A1,$B1])
		/// *
		/// *  [] 创建函数list(), move(), offset()
		/// </summary>
		protected internal virtual Node createNode()
		{
			char ch = expStr[location];
			int end = - 1;
			if (ch == '\"' || ch == '\'')
			{
				// Quoted text, in either quote kind, becomes a string Constant after
				// Escape.remove, and the quotes are dropped.
				end = Sentence.scanQuotation(expStr, location);
				if (end == - 1)
				{
					throw new ReportError("引号不匹配");
				}
				System.String str = expStr.Substring(location + 1, (end) - (location + 1));
				location = end + 1;
				return new Constant(com.fenterel.bases.util.Escape.remove(str));
			}
			else if ((cs != null) && (ch == '{'))
			{
				// select(cell, paraExp)
				end = Sentence.scanBrace(expStr, location);
				// Braces only have this meaning when a cell set is present; the text between them
				// is handed to a select function.
				if (end == - 1)
				{
					throw new ReportError("大括号不匹配");
				}
				Function func = FunctionLib.newFunction("select", env, cs, ds);
				func.setParameter(expStr.Substring(location + 1, (end) - (location + 1)));
				location = end + 1;
				return func;
			}
			else if ((cs != null) && (ch == '['))
			{
				// list(), move(), offset()
				end = Sentence.scanBracket(expStr, location);
				if (end == - 1)
				{
					throw new ReportError("中括号不匹配");
				}
				Function func;
				// A '[' at the start or after an operator is a list; after a cell-set variable it
				// is move; after any other operand it is offset.
				if ((preNode == null) || preNode.Operator)
				{
					// list(AA, BB)
					func = FunctionLib.newFunction("list", env, cs, ds);
					func.setParameter(expStr.Substring(location + 1, (end) - (location + 1)));
				}
				else if ((preNode is CSVariable))
				{
					// move(AA5, -3, BB1, true)
					func = FunctionLib.newFunction("move", env, cs, ds);
					func.setParameter(expStr.Substring(location + 1, (end) - (location + 1)));
				}
				else
				{
					// offset(A3, -3, AB1, true)  or  offset(Sales:A3, -3, [AB1, EF5])
					func = FunctionLib.newFunction("offset", env, cs, ds);
					func.setParameter(expStr.Substring(location + 1, (end) - (location + 1)));
				}
				location = end + 1;
				return func;
			}
			else
			{
				// 默认状态
				System.String id = scanId();
				// Word operators are matched case-insensitively, so AND, And and and all give an
				// And node.
				if (id.ToUpper().Equals("and".ToUpper()))
				{
				    return new And();
				}
				else if (id.ToUpper().Equals("or".ToUpper()))
				{
				    return new Or();
				}
				else if (id.ToUpper().Equals("not".ToUpper()))
				{
				    return new Not();
				}
				else if (id.ToUpper().Equals("in".ToUpper()))
				{
                    return new In();
				}
				else if (id.ToUpper().Equals("to".ToUpper()))
				{
                    return new To();
				}
				else if (id.ToUpper().Equals("like".ToUpper()))
				{
                    return new Like();
				}
				DataSet tempDS = ds;

				int pos = id.IndexOf('.');
				// A dot after a non-digit first character may name a dataset; the digit test stops
				// numbers such as 1.5 from being split. If the prefix is a dataset name, the rest
				// must be its column or dataset function, otherwise ReportError is raised.
				if ((pos > 0) && (!Char.IsDigit(id[0])))
				{
					System.String preId = id.Substring(0, (pos) - (0));

					if (env.isDataSetName(preId))
					{
						//上一个id是数据集的逻辑名,现在id就是其中的列名或者数据集函数名
						tempDS = env.getDataSet(preId);

						id = id.Substring(pos + 1);
						Node temp_node = createDSNode(tempDS, id, true);
						if (temp_node != null)
						{
							return temp_node;
						}
						throw new ReportError("有不可识别的数据集函数" + id);
					}
				}

                // Next, the name is tried as a column or dataset function of this expression's own
                // dataset, checked against it.
                if (ds != null)
                {
                    Node tNode = createDSNode(ds, id, true);
                    if (tNode != null)
                    {
                        return tNode;
                    }
                }

                // After a DSMember node, a name with no '(' after it is accepted unchecked,
                // because createDSNode with check false then returns a DSVariable by name.
                if (preNode is DSMember)
                {
                    Node tNode = createDSNode(ds, id, false);
                    if (tNode != null)
                    {
                        return tNode;
                    }
                }

				bool isScreen = false;
                bool isWholeVal = false;
				// A leading '@' skips the cell-set lookup below; a leading '$' is stripped and
				// passed to CSVariable as the isScreen flag.
				if (id[0] == '@')
				{
					//全局变量
					id = id.Substring(1);
					isWholeVal = true;
				}
				else if (id[0] == '$')
				{
					//全屏
					id = id.Substring(1);
					isScreen = true;
				}
				// The bare word value, in any letter case, stands for the current cell of the cell
				// set.
				if ((cs != null) && (id.ToUpper().Equals("value".ToUpper())))
				{
					//这个变量代表表格格子的值
					return new CSCurrent(cs);
				}
				else if ((!isWholeVal) && (cs != null) && (cs.isSource(id)))
				{
					ExtCell c = cs.getSource(id);
					// A source name with no cell behind it is kept by id.
					if (c == null)
					{
						return new CSVariable(cs, id);
					}
					else
					{
						return new CSVariable(cs.getSource(id), isScreen);
					}
				}
				else
				{
					//如何区分变量与函数
					if (NextBracket)
					{
						//这是一个函数
						if (FunctionLib.isFunName(id))
						{
							Function func = FunctionLib.newFunction(id, env, cs, ds);
							func.setParameter(scanParameter());
							return func;
						}
						else
						{
							throw new ReportError("未知的函数" + id);
						}
					}
					else
					{
						//这是一个变量
						if (env.isParamName(id))
						{
							return new Constant(env.getParam(id));
						}
						else
						{
							object n = Variant2.parse(id);
							return new Constant(n);
						}
					}
				}
			}
		}
		
		/// <summary> 创建数据集相关节点.
		/// 先看是否有括号,适合于省略数据集名而使用数据集函数名
		/// 然后再看是否有该列名
		/// </summary>
		/// <param name="id">数据集函数名或列名
		/// </param>
		protected internal virtual Node createDSNode(DataSet ds, System.String id, bool check)
		{
			//获取数据集列，格式：#1
            if (id[0] == '#')
            {
                // '#n' picks a column by index, so "#3" gives DSVariable(ds, 3) when check is
                // true. A non-numeric tail raises ReportError. With check false, the '#' form is
                // not resolved here and the checks below run.
                int no = 0;
                try
                {
                    no = Int32.Parse(id.Substring(1));
                }
                catch (System.FormatException e)
                {
                    throw new ReportError("数据集列索引格式不正确");
                }
                if (check)
                {
                    if (ds == null)
                    {
                        throw new ReportError("数据集未产生");
                    }
                    if (no > ds.ColumnCount)
                    {
                        throw new ReportError("数据集列索引超出范围");
                    }
                    return new DSVariable(ds, no);
                }
            }			
            if (NextBracket)
			{
				if (FunctionLib.isDSFunName(id))
				{
					// check picks the overload that binds the function to ds; without check, the
					// function gets only env and cs.
					Function func = check?FunctionLib.newDSFunction(id, env, cs, ds):FunctionLib.newDSFunction(id, env, cs);
					func.setParameter(scanParameter());
					return func;
				}
			}
			else
			{
				if (check)
				{
					if (ds == null)
					{
					    throw new ReportError("数据集未产生");
					}
					// An unknown column falls through to return null, so createNode can try other
					// meanings.
					if (ds.isColumnName(id))
					{
					    return new DSVariable(ds, ds.getColumnNo(id));
					}
				}
				else
				{
					// Unchecked mode builds a DSVariable by name without looking the name up.
					return new DSVariable(ds, id);
				}
			}
			
			return null;
		}

		protected internal virtual void  create()
		{
			int stringSize = expStr.Length;
			Node node = null;
            // Current parenthesis depth. Parentheses create no nodes; each node records the depth
            // as InBrackets.
            int bracketNo = 0; //(0)
			while (location < stringSize)
			{
				char ch = expStr[location];
				if (Char.IsWhiteSpace(ch))
				{
					location++;
					continue;
				}
				
				node = null;
				switch (ch)
				{
					case '(' :  {
						bracketNo++;
						location++;
						continue; 
                    }

                    case ')':
                        {
                            bracketNo--;
                            // A ')' with no open '(' fails at once; unclosed '(' are caught after
                            // the loop.
                            if (bracketNo < 0)
                            {
                                throw new ReportError("括号不匹配，右括号太多！");
                            }
                            location++;
                            continue;
                        }

					case '+' :  {
                        node = new Add();
	                    location ++;
                        break; }

                    case '-':
                        {
                            node = new Subtract();
                            location++;
                            break;
                        }

					case '*' :  {
                        node = new Multiply();
						location ++;
                        break; 
                    }

                    case '/':
                        {
                            node = new Divide();
                            location++;
                            break;
                        }

					// '=' and '==' both give Equals.
					case '=' :  {
                        location ++;
                        if (location < stringSize)
                        {
                            if (expStr[location] == '=')
                            {
                                location++;
                            }
                        }
                        node = new Equals();
                        break; 
                    }

                    case '!':
                        {
                            // '!=' gives NotEquals and a lone '!' gives Not; '>=' and '<=' below
                            // work the same way, with NotSmaller and NotGreater.
                            location++;
                            if (location < stringSize)
                            {
                                if (expStr[location] == '=')
                                {
                                    node = new NotEquals();
                                    location++;
                                }
                            }
                            if (node == null)
                            {
                                node = new Not();
                            }
                            break;
                        }
					case '>' :  {
                        location ++;
                        if (location < stringSize)
                        {
                            if (expStr[location] == '=')
                            {
                                node = new NotSmaller();
                                location ++;
                            }
                        }
                        if (node == null)
                        {
                            node = new Greater();
                        }
                        break; 
                    }

                    case '<':
                        {
                            location++;
                            if (location < stringSize)
                            {
                                if (expStr[location] == '=')
                                {
                                    node = new NotGreater();
                                    location++;
                                }
                            }
                            if (node == null)
                            {
                                node = new Smaller();
                            }
                            break;
                        }
					case '&' :  
                    {
                        location ++;
                        if (location < stringSize && expStr[location] == '&')
                        {
                            node = new And();
                            location ++;
                        }
                        else
                        {
                            // A single '&' becomes an address function, and the token after it is
                            // not consumed here.
                            node = FunctionLib.newFunction("address", env, cs, ds);
                        }
                        break; 
                    }

                    case '|':
                        {
                            location++;
                            if (location < stringSize && expStr[location] == '|')
                            {
                                node = new Or();
                                location++;
                            }
                            else
                            {
                                throw new ReportError("不能识别标识符|");
                            }
                            break;
                        }
					case ':' :  {
                        node = new Link(cs);
						location ++;
                        break; 
                    }

                    case '%':
                        {
                            node = new Mod();
                            location++;
                            break;
                        }
					case '.' :  {
                        // A dot at the start or after an operator begins a token, such as .5.
                        // After an operand it becomes a dsmember function and the dot is skipped.
                        if ( (preNode == null) || preNode.Operator )
                        {
                            node = createNode();
                        }
                        else
                        {
                            node = FunctionLib.newFunction("dsmember", env, cs, ds);
                            location++;
                        }
                        break;
                    }

                    case ',':
                        {
                            // Commas belong only inside argument lists, which scanParameter and
                            // the bracket scans take out before this loop reaches them.
                            throw new ReportError("位置" + location + "不应该出现逗号");
                        }
					default : 
                        node = createNode(); 
                        break;
				}
                node.InBrackets = bracketNo;
                preNode = node;

				//加到合适的地方
				if (home == null)
				{
					home = node;
				}
				else
				{
					//树型结构，根据优先级高低排列，越低的等级越接近根(树根优先级最低)
					Node p = home;
					Node q = null;
					while ((p != null) && (p.Priority < node.Priority))
					{
						q = p;
						p = p.Right;
					}
					node.Left = p;
                    if (q != null)
                    {
                        q.Right = node;
                    }
                    else
                    {
                        home = node;
                    }
				}
			}
            // Unclosed '(' are reported once the whole text has been read.
            if (bracketNo > 0)
            {
                throw new ReportError("括号不匹配，左括号太多！");
            }
		}

		/// <summary>  构造
		///
		/// CSExpression :=原语  | 加运算 | 减运算 | 乘运算
		/// </summary>
		public Expression(ExtCellSet cs, DataSet ds, System.String expStr) : this(cs, ds, (cs == null)? com.fenterel.report.engine.Variant2.env : cs.Env, expStr)
		{
		}

        /// <summary>
        /// 构造，CSExpression := 原语 | 加运算 | 减运算 | 乘运算
        /// </summary>
        /// <param name="cs">表达式可以引用cs中的变量及函数，可以是null</param>
        /// <param name="expStr">表达式字符串</param>
        public Expression(ExtCellSet cs, System.String expStr) : this(cs, null, (cs == null) ? com.fenterel.report.engine.Variant2.env : cs.Env, expStr)
		{
		}

		/// <summary>
		/// 构造，CSExpression := 原语 | 加运算 | 减运算 | 乘运算
        /// </summary>
        /// <param name="env">对env的引用</param>
        /// <param name="expStr">表达式字符串</param>
		public Expression(Env env, System.String expStr) : this(null, null, env, expStr)
		{
		}
		
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="expStr">表达式字符串</param>
		public Expression(System.String expStr) : this(null, null, null, expStr)
		{
		}
		
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="expStr">表达式字符串</param>
		public Expression(DataSet ds, Env env, System.String expStr) : this(null, ds, env, expStr)
		{
		}

		/// <summary>
		/// 构造
		/// CSExpression := 原语  | 加运算 | 减运算 | 乘运算
		/// </summary>
		public Expression(ExtCellSet cs, DataSet ds, Env env, System.String expStr)
		{
			// With no env given, the shared Variant2.env is used.
			if (env == null)
			{
				env = Variant2.env;
			}
			
			this.cs = cs;
			this.env = env;
			this.ds = ds;
			this.expStr = expStr;
			location = 0;
			try
			{
				// Parsing and optimizing both happen here, so syntax errors appear when the
				// Expression is built, not when it is calculated.
				create();
				if (home != null)
				{
					home = home.optimize();
				}
			}
			catch (ReportError e)
			{
				e.ErrorMsg = "表达式" + expStr + "中" + e.ErrorMsg;
				throw e;
			}
		}
		
		/// <summary>  计算根结点的值</summary>
		public virtual System.Object calculate()
		{
			try
			{
				if (home == null)
				{
					// An empty expression evaluates to null.
					return null;
				}
				return home.calculate();
			}
			catch (CellNotSetValueException e)
			{
				throw e;
			}
			catch (GraphNotSetValueException e)
			{
				throw e;
			}
			catch (ReportError e)
			{
				e.ErrorMsg = "表达式" + expStr + "中" + e.Message;
				throw e;
			}
		}
		
		/// <summary>  返回表达式字符串</summary>
		public override System.String ToString()
		{
			return expStr;
		}
		
		protected internal ExtCellSet cs;

        protected internal Env env;

        protected internal DataSet ds;
        
		/// <summary>  根据与格子的依赖关系，更新相应语句</summary>
		public virtual void  updateExpression()
		{
			// updateExpression, optimize, addDataSet1 and hasSelectOne all pass the call to the
			// root; when the root is null they do nothing or return false.
			if (home != null)
			{
				home.updateExpression();
			}
		}
		
		public virtual void  optimize()
		{
			if (home != null)
			{
				home = home.optimize();
			}
		}
		
		//下面是关于动态数据集方面的实现

        public virtual void addDataSet1(ArrayList list1)
        {
            if (home != null)
            {
                home.addDataSet1(list1);
            }
		}

        /// <summary>
        /// 表达式是否用到select(...,true)
        /// </summary>
        public virtual bool hasSelectOne()
        {
            if (home == null)
            {
                return false;
            }
            return home.hasSelectOne();
        }
	}
}
