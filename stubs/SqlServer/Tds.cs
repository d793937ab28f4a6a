// SQL Server stand-in (stubs/SqlServer), part 1 of 3: the TDS 7.4 wire format as Mono's
// System.Data.SqlClient speaks it: packets, the token writer, and the data types each way
// (parameter values in, typed column values out). It stands for the server side of SQL Server.
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>TDS packets: a message is one or more packets, the last one marked end-of-message.</summary>
sealed class Packets
{
    readonly Stream s;
    public int Size = 4096;
    public byte Status;            // status byte of the first packet of the last message read
    public Packets(Stream s) { this.s = s; }

    public byte[] Read(out byte type)
    {
        var ms = new MemoryStream(); var h = new byte[8]; type = 0; bool first = true;
        while (true)
        {
            if (!Fill(h)) return null;
            if (first) { type = h[0]; Status = h[1]; first = false; }
            var b = new byte[((h[2] << 8) | h[3]) - 8];
            if (!Fill(b)) return null;
            ms.Write(b);
            if ((h[1] & 1) != 0) return ms.ToArray();
        }
    }

    bool Fill(byte[] b)
    {
        for (int o = 0, r; o < b.Length; o += r) if ((r = s.Read(b, o, b.Length - o)) <= 0) return false;
        return true;
    }

    public void Write(byte type, byte[] data)
    {
        int off = 0; byte id = 1;
        do
        {
            int n = Math.Min(Size - 8, data.Length - off);
            var p = new byte[n + 8];
            p[0] = type; p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[5] = 51; p[6] = id++;
            Buffer.BlockCopy(data, off, p, 8, n);
            s.Write(p); off += n;
        } while (off < data.Length);
        s.Flush();
    }
}

/// <summary>Reads little-endian TDS fields from a message.</summary>
sealed class Rd
{
    readonly byte[] b; public int P;
    public Rd(byte[] b, int p = 0) { this.b = b; P = p; }
    public bool More => P < b.Length;
    public byte U8() => b[P++];
    public ushort U16() { P += 2; return (ushort)(b[P - 2] | b[P - 1] << 8); }
    public int I32() { P += 4; return BitConverter.ToInt32(b, P - 4); }
    public ulong U64() { P += 8; return BitConverter.ToUInt64(b, P - 8); }
    public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, P, r, 0, n); P += n; return r; }
    public string Ucs2(int chars) { P += chars * 2; return Encoding.Unicode.GetString(b, P - chars * 2, chars * 2); }
    public string BVarChar() => Ucs2(U8());
    public string UsVarChar() => Ucs2(U16());
}

/// <summary>Builds a token stream.</summary>
sealed class Wr
{
    public readonly MemoryStream M = new();
    public void U8(int v) => M.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void U32(long v) { U16((int)v); U16((int)(v >> 16)); }
    public void U64(ulong v) { U32((long)(v & 0xFFFFFFFF)); U32((long)(v >> 32)); }
    public void Bytes(byte[] v) => M.Write(v);
    public void BVarChar(string s) { s ??= ""; U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { s ??= ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public byte[] ToArray() => M.ToArray();

    public void Done(int token, int status, int curCmd, long count)
    { U8(token); U16(status); U16(curCmd); U64((ulong)count); }

    /// <summary>ENVCHANGE with binary values (B_VARBYTE).</summary>
    public void EnvChange(int type, byte[] nv, byte[] ov) => Env(type, [(byte)nv.Length, .. nv], [(byte)ov.Length, .. ov]);

    /// <summary>ENVCHANGE with string values (B_VARCHAR).</summary>
    public void EnvChange(int type, string nv, string ov) => Env(type, [(byte)nv.Length, .. Encoding.Unicode.GetBytes(nv)], [(byte)ov.Length, .. Encoding.Unicode.GetBytes(ov)]);

    void Env(int type, byte[] nv, byte[] ov) { U8(0xE3); U16(1 + nv.Length + ov.Length); U8(type); Bytes(nv); Bytes(ov); }

    public void Error(int number, string msg, int cls = 16, int token = 0xAA)
    {
        var t = new Wr(); t.U32(number); t.U8(1); t.U8(cls); t.UsVarChar(msg); t.BVarChar("SqlServerStandIn"); t.BVarChar(""); t.U32(1);
        U8(token); U16((int)t.M.Length); Bytes(t.ToArray());
    }
}

/// <summary>A type as TDS describes it (TYPE_INFO).</summary>
sealed class TdsType
{
    public byte Type; public int Len; public byte Prec, Scale; public byte[] Collation; public bool Plp;
    public bool Fixed;   // a NOT NULL int/bit/float/datetime column goes as its fixed-length type, as SQL Server sends it

    // Chinese_PRC_CI_AS: LCID 0x0804, ignore case/kana/width; varchar values use code page 936.
    public static readonly byte[] Collation936 = [0x04, 0x08, 0xD0, 0x00, 0x00];

    public static TdsType Read(Rd r)
    {
        var t = new TdsType { Type = r.U8() };
        switch (t.Type)
        {
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: t.Len = r.U8(); break;
            case 0x37: case 0x3F: case 0x6A: case 0x6C: t.Len = r.U8(); t.Prec = r.U8(); t.Scale = r.U8(); break;
            case 0x29: case 0x2A: case 0x2B: t.Scale = r.U8(); break;
            case 0xA5: case 0xAD: t.Len = r.U16(); t.Plp = t.Len == 0xFFFF; break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Len = r.U16(); t.Collation = r.Bytes(5); t.Plp = t.Len == 0xFFFF; break;
            case 0x23: case 0x63: t.Len = r.I32(); t.Collation = r.Bytes(5); break;
            case 0x22: case 0x62: t.Len = r.I32(); break;
            case 0xF1: if (r.U8() == 1) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); } t.Plp = true; break;
        }
        return t;
    }

    static int FixedLen(byte type) => type switch
    {
        0x1F => 0, 0x30 or 0x32 => 1, 0x34 => 2, 0x38 or 0x3A or 0x3B or 0x7A => 4, 0x3C or 0x3D or 0x3E or 0x7F => 8, _ => -1
    };

    public bool IsString => Type is 0xA7 or 0xAF or 0xE7 or 0xEF or 0x23 or 0x63 or 0xF1;

    /// <summary>Reads a parameter value; DBNull for NULL.</summary>
    public object ReadValue(Rd r)
    {
        byte[] v;
        int fl = FixedLen(Type);
        if (fl >= 0) v = r.Bytes(fl);
        else if (Plp) v = ReadPlp(r);
        else if (Type is 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF) { int n = r.U16(); v = n == 0xFFFF ? null : r.Bytes(n); }
        else if (Type is 0x23 or 0x63 or 0x22 or 0x62) { int n = r.I32(); v = n == -1 ? null : r.Bytes(n); }
        else { int n = r.U8(); v = n == 0 ? null : r.Bytes(n); }
        if (v == null || Type == 0x1F) return DBNull.Value;
        switch (Type)
        {
            case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                return v.Length switch { 1 => (object)(int)v[0], 2 => (int)BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) };
            case 0x32: case 0x68: return v[0] != 0;
            case 0x3B: case 0x3E: case 0x6D: return v.Length == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
            case 0x3C: case 0x7A: case 0x6E:
                return v.Length == 4 ? BitConverter.ToInt32(v) / 10000m : ((long)BitConverter.ToUInt32(v) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m;
            case 0x3A: case 0x3D: case 0x6F:
                return v.Length == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0));
            case 0x37: case 0x3F: case 0x6A: case 0x6C:
                {
                    var mag = new BigInteger(v.AsSpan(1), isUnsigned: true);
                    var d = (decimal)mag / (decimal)BigInteger.Pow(10, Scale);
                    return v[0] == 1 ? d : -d;
                }
            case 0x24: return new Guid(v);
            case 0x28: return Date(v, 0);
            case 0x29: return new TimeSpan(Time(v, v.Length));
            case 0x2A: return Date(v, v.Length - 3).AddTicks(Time(v, v.Length - 3));
            case 0x2B: return Date(v, v.Length - 5).AddTicks(Time(v, v.Length - 5)).AddMinutes(BitConverter.ToInt16(v, v.Length - 2));
            case 0xE7: case 0xEF: case 0x63: case 0xF1: return Encoding.Unicode.GetString(v);
            case 0xA7: case 0xAF: case 0x23: return Ansi(Collation).GetString(v);
            default: return v;
        }
    }

    static DateTime Date(byte[] v, int o) => new DateTime(1, 1, 1).AddDays(v[o] | v[o + 1] << 8 | v[o + 2] << 16);
    long Time(byte[] v, int n)
    {
        long t = 0; for (int i = n - 1; i >= 0; i--) t = t << 8 | v[i];
        for (int s = Scale; s < 7; s++) t *= 10;
        return t;
    }

    public static Encoding Ansi(byte[] collation)
    {
        int lcid = collation == null ? 0x0804 : (collation[0] | collation[1] << 8 | (collation[2] & 0x0F) << 16);
        return Encoding.GetEncoding(lcid switch { 0x0804 or 0x1004 => 936, 0x0404 or 0x0C04 or 0x1404 => 950, 0x0411 => 932, 0x0412 => 949, _ => 1252 });
    }

    static byte[] ReadPlp(Rd r)
    {
        ulong total = r.U64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n; (n = r.I32()) != 0;) ms.Write(r.Bytes(n));
        return ms.ToArray();
    }

    // ---- columns and output values (the nullable forms, or Fixed) ----

    /// <summary>The TDS type for a .NET value type read from MariaDB.</summary>
    public static TdsType For(Type t, long size, int scale)
    {
        if (t == typeof(bool)) return new TdsType { Type = 0x68, Len = 1 };
        if (t == typeof(byte)) return new TdsType { Type = 0x26, Len = 1 };
        if (t == typeof(sbyte) || t == typeof(short)) return new TdsType { Type = 0x26, Len = 2 };
        if (t == typeof(ushort) || t == typeof(int)) return new TdsType { Type = 0x26, Len = 4 };
        if (t == typeof(uint) || t == typeof(long) || t == typeof(ulong)) return new TdsType { Type = 0x26, Len = 8 };
        if (t == typeof(decimal)) return new TdsType { Type = 0x6A, Len = 17, Prec = 38, Scale = (byte)Math.Clamp(scale, 0, 30) };
        if (t == typeof(float)) return new TdsType { Type = 0x6D, Len = 4 };
        if (t == typeof(double)) return new TdsType { Type = 0x6D, Len = 8 };
        if (t == typeof(DateTime) || t == typeof(DateTimeOffset)) return new TdsType { Type = 0x6F, Len = 8 };
        if (t == typeof(Guid)) return new TdsType { Type = 0x24, Len = 16 };
        if (t == typeof(byte[])) return new TdsType { Type = 0xA5, Len = size is > 0 and <= 8000 ? 8000 : 0xFFFF, Plp = !(size is > 0 and <= 8000) };
        bool max = !(size is > 0 and <= 4000);
        return new TdsType { Type = 0xE7, Len = max ? 0xFFFF : 8000, Plp = max, Collation = Collation936 };
    }

    public void WriteInfo(Wr w)
    {
        if (Fixed)
        {
            w.U8(Type switch { 0x26 => Len switch { 1 => 0x30, 2 => 0x34, 4 => 0x38, _ => 0x7F }, 0x68 => 0x32, 0x6D => Len == 4 ? 0x3B : 0x3E, _ => 0x3D });
            return;
        }
        w.U8(Type);
        switch (Type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: w.U8(Len); break;
            case 0x6A: w.U8(Len); w.U8(Prec); w.U8(Scale); break;
            case 0xA5: w.U16(Len); break;
            case 0xE7: w.U16(Len); w.Bytes(Collation); break;
        }
    }

    public void WriteValue(Wr w, object v)
    {
        if (v is DateTime dt0 && dt0.Year < 1753) v = null;
        if (v == null || v is DBNull)
        {
            if (Plp) w.U64(ulong.MaxValue);
            else if (Type is 0xE7 or 0xA5) w.U16(0xFFFF);
            else w.U8(0);
            return;
        }
        switch (Type)
        {
            case 0x26:
                long l = Convert.ToInt64(v is ulong u ? (long)u : v); if (!Fixed) w.U8(Len);
                for (int i = 0; i < Len; i++) w.U8((int)(l >> (8 * i)));
                break;
            case 0x68: if (!Fixed) w.U8(1); w.U8(Convert.ToBoolean(v) ? 1 : 0); break;
            case 0x6D:
                if (!Fixed) w.U8(Len); w.Bytes(Len == 4 ? BitConverter.GetBytes(Convert.ToSingle(v)) : BitConverter.GetBytes(Convert.ToDouble(v)));
                break;
            case 0x6F:
                {
                    var d = v is DateTimeOffset o ? o.DateTime : (DateTime)v;
                    var day = d.Date; long ticks = (long)Math.Round((d - day).TotalMilliseconds * 0.3);
                    if (ticks >= 25920000) { day = day.AddDays(1); ticks = 0; }
                    if (!Fixed) w.U8(8); w.U32((int)(day - new DateTime(1900, 1, 1)).TotalDays); w.U32(ticks);
                    break;
                }
            case 0x6A:
                {
                    var s = Convert.ToDecimal(v).ToString("F" + Scale, System.Globalization.CultureInfo.InvariantCulture);
                    var neg = s.StartsWith('-');
                    var mag = BigInteger.Parse(s.TrimStart('-').Replace(".", ""));
                    var bytes = new byte[16]; mag.TryWriteBytes(bytes, out _, isUnsigned: true);
                    w.U8(17); w.U8(neg ? 0 : 1); w.Bytes(bytes);
                    break;
                }
            case 0x24: w.U8(16); w.Bytes((v is Guid g ? g : Guid.Parse(v.ToString())).ToByteArray()); break;
            default:
                {
                    byte[] b = Type == 0xA5 ? (v as byte[] ?? Encoding.UTF8.GetBytes(v.ToString())) : Encoding.Unicode.GetBytes(Text(v));
                    if (Plp) { w.U64((ulong)b.Length); if (b.Length > 0) { w.U32(b.Length); w.Bytes(b); } w.U32(0); }
                    else { w.U16(b.Length); w.Bytes(b); }
                    break;
                }
        }
    }

    static string Text(object v) => v switch
    {
        TimeSpan t => t.ToString(@"hh\:mm\:ss"),
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss"),
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => v.ToString()
    };
}
