/*
 * Wraps one value in a public field, also exposed untyped through IStrongBox, whose setter casts
 * to T.
 */
namespace System.Runtime.CompilerServices
{
    public class StrongBox<T> : IStrongBox
    {
        public T Value;

        public StrongBox(T value)
        {
            this.Value = value;
        }

        object IStrongBox.Value
        {
            get { return this.Value; }
            set { this.Value = (T)value; }
        }
    }
}
