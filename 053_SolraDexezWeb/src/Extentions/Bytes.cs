/*
 * Turns a byte array into uppercase hexadecimal text prefixed with "0x".
 */
namespace SolraDex.ezWeb.Extentions
{
    public static class Bytes
    {
        private static char[] hexDigits = {
    '0', '1', '2', '3', '4', '5', '6', '7',
    '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

        public static string ToHexString(this byte[] bytes)
        {
            char[] chars = new char[bytes.Length * 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int b = bytes[i];
                // The high nibble comes first: byte 60 gives 60>>4=3 → '3' and 60&0xF=12 → 'C', so
                // {60, 10} yields "0x3C0A". An empty array yields "0x".
                chars[i * 2] = hexDigits[b >> 4];
                chars[i * 2 + 1] = hexDigits[b & 0xF];
            }
            return "0x" + new string(chars);
        }
    }
}
