/*
 * Holds one report parameter as six string fields, each null until set, and converts it to and
 * from a comma-separated key=value text. ToString writes the keys en, ch, tp, w, fmt and val in
 * that fixed order; it escapes and quotes the two names, the format and the value through Escape,
 * but writes type and width as they are. The string constructor splits such text with
 * ArgumentTokenizer and matches each piece by its key prefix, removing escapes from the same four
 * fields. Prompt gives the Chinese headings for the same six fields, in the same order.
 */
using System;

using ArgumentTokenizer = com.fenterel.bases.util.ArgumentTokenizer;
using Escape = com.fenterel.bases.util.Escape;
using Segment = com.fenterel.bases.tool.Segment;

namespace com.fenterel.bases.config
{
	
    /// <summary> 报表中的通用参数类，详细同参数定义说明</summary>
    public class Argument
    {
        /// <summary>
        /// Headings follow the field order used by ToString and the six-argument constructor.
        /// </summary>
        public static System.String Prompt
        {
            get
            {
                return "英文名称,中文名称,类型,最大宽度,输入格式,参数值";
            }

        }


        public System.String enName = null;
        public System.String chName = null;
        public System.String type = null;
        public System.String width = null;
        public System.String fmt = null;
        public System.String value_Renamed = null;

        public override System.String ToString()
        {
            // A null field still writes its key with nothing after the equals sign, so an empty
            // Argument prints as "en=,ch=,tp=,w=,fmt=,val=".
            System.Text.StringBuilder buf = new System.Text.StringBuilder(128);
            buf.Append("en=");
            if (enName != null)
                buf.Append(Escape.addEscAndQuote(enName));

            buf.Append(",ch=");
            if (chName != null)
                buf.Append(Escape.addEscAndQuote(chName));

            buf.Append(",tp=");
            if (type != null)
                buf.Append(type);

            buf.Append(",w=");
            if (width != null)
                buf.Append(width);

            buf.Append(",fmt=");
            if (fmt != null)
                buf.Append(Escape.addEscAndQuote(fmt));

            buf.Append(",val=");
            if (value_Renamed != null)
                buf.Append(Escape.addEscAndQuote(value_Renamed));

            return buf.ToString();
        }

        public Argument()
        {
        }

        /// <summary>将串转换为参数对象
        /// ，
        /// en=,ch=,tp=,w=,fmt=,val=
        /// </summary>
        /// <param name="segStr">串表示</param>
        public Argument(System.String segStr)
        {
            // Fields whose key never appears stay null, and tokens with any other prefix are
            // ignored.
            ArgumentTokenizer st = new ArgumentTokenizer(segStr, ',');
            while (st.hasNext())
            {
                System.String tok = st.next();
                // Each Substring length equals its prefix length, 3 for "en=" and 4 for "fmt=".
                // Type and width are taken raw because ToString does not escape them.
                if (tok.StartsWith("en="))
                    enName = Escape.removeEscAndQuote(tok.Substring(3));
                else if (tok.StartsWith("ch="))
                    chName = Escape.removeEscAndQuote(tok.Substring(3));
                else if (tok.StartsWith("tp="))
                    type = tok.Substring(3);
                else if (tok.StartsWith("w="))
                    width = tok.Substring(2);
                else if (tok.StartsWith("fmt="))
                    fmt = Escape.removeEscAndQuote(tok.Substring(4));
                else if (tok.StartsWith("val="))
                    value_Renamed = Escape.removeEscAndQuote(tok.Substring(4));
            }
        }

        /// <summary>
        /// Same as the six-argument form, but the value starts as null.
        /// </summary>
        public Argument(System.String enName, System.String chName, System.String type, System.String width, System.String fmt)
        {
            this.enName = enName;
            this.chName = chName;
            this.type = type;
            this.width = width;
            this.fmt = fmt;
            this.value_Renamed = null;
        }

        public Argument(System.String enName, System.String chName, System.String type, System.String width, System.String fmt, System.String value_Renamed)
        {
            this.enName = enName;
            this.chName = chName;
            this.type = type;
            this.width = width;
            this.fmt = fmt;
            this.value_Renamed = value_Renamed;
        }
    }
}
