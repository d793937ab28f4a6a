/*
 * Holds an ordered list of Argument objects in a growable array. The list is filled either by
 * parsing semicolon-separated text such as a:Date;y:int or through set_Renamed and add. An entry
 * without a non-blank name or type is dropped on the way in. ToString writes the entries back in
 * the same semicolon form that the parsing constructor reads.
 */
using System;
using System.Text;
using com.fenterel.bases.config;
namespace com.fenterel.bases.util {
  /// <summary> 表达计算或排序计算需要的参数。内部用一个数组保存这些参数。
  ///  如构造对象时数组长度不够会自动扩充。
  /// </summary>
  public class Arguments {
    /// <summary>
    /// Starts with room for 8 entries. Only the first count slots matter, and gaps left by
    /// set_Renamed stay null.
    /// </summary>
    internal Argument[] args = new Argument[8];
    internal int count = 0;

    /// <summary> 构造算式参数。</summary>
    public Arguments() {
      count = 0;
    }

    /// <summary> 返回参数个数。</summary>
    public virtual int size() {
      return count;
    }

    /// <summary>
    /// 该方法保证该数组有大小为n的长度。
    /// </summary>
    internal virtual void expandTo(int size) {
      // Grows only when needed and adds 8 spare slots. For example, at length 8, expandTo(9) gives
      // length 17. Only the first count entries are copied.
      if (size > args.Length) {
        Argument[] t = args;
        args = new Argument[size + 8];
        if (t != null)
          Array.Copy(t, 0, args, 0, count);
      }
    }

    public virtual string[] ArgumentNames {
      get {
        string[] ret = new string[count];
        for (int i = 0; i < count; i++)
          ret[i] = args[i] != null ? args[i].enName : null;
        return ret;
      }
    }

    /// <summary>
    /// 判断字符串是否是有效字符串(非null并且有非空白字符)。
    /// </summary>
    private bool isValid(string s) {
      if (s == null)
        return false;
      int length = s.Length;
      for (int i = 0; i < length; i++)
        if (!Char.IsWhiteSpace(s[i]))
          return true;
      return false;
    }

    /// <summary>
    /// 构造算式参数。
    /// </summary>
    /// <param name="segStr">参数表达式(a:Date;y:int)</param>
    public Arguments(string segStr) {
      // A null segStr throws at Trim. i and count advance together, so a rejected segment leaves
      // no gap.
      int i = 0;
      ArgumentTokenizer at = new ArgumentTokenizer(segStr.Trim(), ';');
      while (at.hasNext()) {
        string nextSeg = at.next();
        Argument arg = new Argument(nextSeg);
        // 缺少名字或类型，表达式有错
        if (!isValid(arg.enName) || !isValid(arg.type))
          continue;
        // 如数组长度不够会自动扩充
        expandTo(i + 1);
        this.args[i] = arg;
        i++;
        count++;
      }
    }

    /// <summary>
    /// 返回该算式参数中的第index个参数对象，index从0开始。
    /// </summary>
    public virtual Argument get_Renamed(int index) {
      if (index < 0 || index >= count)
        throw new IndexOutOfRangeException("index" + index +
          " out of arguments' number");
      return this.args[index];
    }

    /// <summary>
    /// 根据英文名称取得该算式参数中指定的参数对象，不存在返回空。
    /// </summary>
    public virtual Argument get_Renamed(string argName) {
      if (argName == null)
        return null;
      // Linear search. When names repeat, the lowest index wins.
      for (int i = 0; i < count; i++)
        if (args[i] != null && argName.Equals(args[i].enName))
          return args[i];
      return null;
    }

    /// <summary>
    /// 设以置算式参数中的第index个参数对象。
    /// 如果index超过现有参数个数则扩充，中间不足部分用空填充。
    /// </summary>
    public virtual void set_Renamed(int index, Argument arg) {
      if (index < 0)
        throw new IndexOutOfRangeException("index" + index +
          " out of arguments' number");
      // The array grows before arg is checked, so a rejected arg can still enlarge it without
      // changing count.
      if (index >= count)
        expandTo(index + 1);
      // 空参数是合法的，直接返回
      if (arg == null)
        return;
      // 缺少名字或类型，参数错
      if (!isValid(arg.enName) || !isValid(arg.type))
        return;
      this.args[index] = arg;
      // Setting past the end, e.g. index 5 with count 2, makes count 6 and leaves slots 2 to 4
      // null.
      if (index >= count)
        count = index + 1;
    }

    /// <summary>
    /// 增加一个参数。
    /// </summary>
    public virtual void add(Argument arg) {
      // Appends at position count. A null or invalid arg is silently ignored.
      set_Renamed(count, arg);
    }

    /// <summary>
    /// 参数返回一个字符串表示，返回结果满足构造函数的形式，
    /// 可以通过构造函数的参数构造出这样的字符串。
    /// </summary>
    public override string ToString() {
      StringBuilder sb = new StringBuilder(128 * count);
      for (int i = 0; i < count; i++) {
        // Null gaps are skipped and do not appear in the output.
        if (args[i] != null) 
          sb.Append(args[i].ToString()).Append(';');
      }
      return sb.ToString();
    }
  }
}
