/*
 * Adds a sign to the unsigned MutableBigInteger magnitude so running results can go negative.
 * Same-sign operands have their magnitudes added. Otherwise subtract runs, and its returned int is
 * multiplied into sign. The overloads that take a plain MutableBigInteger treat it as
 * non-negative.
 */
namespace com.fenterel.bases.util {
  /// <summary>
  ///  MutableBigInteger的一个子类，用于报表的复合运算中。
  /// </summary>
  public class SignedMutableBigInteger : MutableBigInteger {
    /// <summary>
    /// 1 means non-negative.
    /// </summary>
    protected internal int sign = 1;

    protected internal SignedMutableBigInteger()
      : base() {
    }
    // Constructors 
    protected internal SignedMutableBigInteger(int val)
      : base(val) {
    }
    protected internal SignedMutableBigInteger(MutableBigInteger val)
      : base(val) {
    }
    // Arithmetic Operations 
    /// <summary>
    /// 加上addend。
    /// </summary>
    protected internal void signedAdd(SignedMutableBigInteger addend) {
      if (sign == addend.sign)
        this.add(addend);
      else
        this.sign *= subtract(addend);
      // Resets a zero result to sign 1, so zero never carries -1.
      if (intLen == 0)
        sign = 1;
    }

    protected internal void signedAdd(MutableBigInteger addend) {
      if (sign == 1)
        this.add(addend);
      else
        this.sign *= subtract(addend);
    }

    /// <summary>
    /// 减去addend。
    /// </summary>
    protected internal void signedSubtract(SignedMutableBigInteger
      addend) {
      if (sign == addend.sign)
        this.sign *= subtract(addend);
      else
        this.add(addend);
      if (intLen == 0)
        sign = 1;
    }

    protected internal void signedSubtract(MutableBigInteger addend) {
      // A positive value minus a non-negative addend subtracts magnitudes. A negative value moves
      // further from zero, so the magnitudes are added.
      if (sign == 1)
        this.sign *= subtract(addend);
      else
        this.add(addend);
      if (intLen == 0)
        sign = 1;
    }

    /// <summary>
    /// 返回值的字符串表示。
    /// </summary>
    public string toString() {
      // Pairs the magnitude with sign and reuses BigInteger's formatting.
      BigInteger b = new BigInteger(this, sign);
      return b.toString();
    }
  }
}
