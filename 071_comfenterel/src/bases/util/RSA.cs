/*
 * Applies RSA modular exponentiation to byte arrays of any length, and init must run before
 * process. Encryption first spreads the data into 7-bit groups with the top bit of every byte set
 * (p1), cuts the result into blocks, raises each block to the exponent modulo the modulus and
 * writes fixed-size output blocks. Decryption reads full-size blocks, strips leading zero bytes
 * and packs the 7-bit groups back into bytes (p2).
 */
namespace com.fenterel.bases.util {
	
	
	public class RSA {
		private BigInteger modulus;
		private BigInteger exponent;
		/// <summary>
		/// inputBlockSize and outputBlockSize are set by init and differ by one byte; which one is
		/// larger depends on the direction.
		/// </summary>
		private int inputBlockSize;
		private int outputBlockSize;
		
		/// <summary>
		/// (modbits + 7) / 8 rounds up to whole bytes. With modbits 1024 this is 128, so encryption
		/// reads 127-byte blocks and writes 128-byte ones, while decryption reads 128-byte blocks
		/// and expects at most 127 bytes back.
		/// </summary>
		public virtual void  init(bool forEncryption, BigInteger modulus, BigInteger exponent) {
			this.forEncryption = forEncryption;
			this.modulus = modulus;
			this.exponent = exponent;
			
            int modbits = modulus.bitLength3();
			
			// 1 less than k byte - so encrypted block will be bigger than input block.
			if (forEncryption) {
				inputBlockSize = (modbits + 7) / 8 - 1;
				outputBlockSize = (modbits + 7) / 8;
			}
			else {
				inputBlockSize = (modbits + 7) / 8;
				outputBlockSize = (modbits + 7) / 8 - 1;
			}			
		}
		
        /// <summary>
        /// Spreads every 8 input bits over 7-bit groups, each stored in an output byte with 0x80
        /// set, so no packed byte is zero; the output length is len * 8 / 7 rounded up. Trace for
        /// the single byte 0xAB: the first output takes its top seven bits (0x55 | 0x80 = 0xD5).
        /// Because that is the last input byte, the remaining low bit goes to the top of the next
        /// 7-bit field (0x40 | 0x80 = 0xC0), giving D5 C0.
        /// </summary>
        private static sbyte[] p1(sbyte[] in_Renamed) {
            int len = in_Renamed.Length;
            int plen = len * 8 / 7;
            if ((len % 7) != 0) plen++;
            sbyte[] out_Renamed = new sbyte[plen];
            int j = 0;
            int shift = 0;
            // lastBit carries the low shift bits of the previous input byte into the high end of
            // the next 7-bit group.
            sbyte lastBit = 0;
            for (int i = 0; i < len; i++) {
                int nextBits = (((int)in_Renamed[i]) & 0xff) >> (shift + 1);
                out_Renamed[j++] = (sbyte)(((int)lastBit) << (7 - shift) | nextBits | 0x80);
                int retainBit = ((int)in_Renamed[i]) & (0xff >> (7 - shift));
                lastBit = (sbyte) (retainBit);
                shift++;
                // After seven input bytes the 56 bits fill exactly eight groups, so the carried
                // seven bits are written as their own byte and the pattern restarts.
                if ((shift % 7) == 0) {
                    shift = 0;
                    out_Renamed[j++] = (sbyte) (lastBit | 0x80);
                    lastBit = 0;
                } else if (i == (len - 1)) {
                    // A last byte that does not end a seven-byte run has its unused low bits
                    // written left-aligned in the 7-bit field; the sbyte cast discards anything
                    // shifted above bit 7.
                    int lastByte = ((((int)in_Renamed[i]) & 0xff) << (7 - shift)) | 0x80;
                    out_Renamed[j] = (sbyte) (lastByte);
                }
            }
            return out_Renamed;
        }
		
        /// <summary>
        /// Undoes p1: each output byte joins the low seven bits of one packed byte with the leading
        /// bits of the next, and len * 7 / 8 rounds down to drop the padding bits. For D5 C0, (0x55
        /// &lt;&lt; 1) | (0x40 &gt;&gt; 6) = 0xAB, which restores the original byte.
        /// </summary>
        private static sbyte[] p2(sbyte[] in_Renamed) {
            int len = in_Renamed.Length;
            int plen = len * 7 / 8;
            sbyte[] out_Renamed = new sbyte[plen];
            int j = 0;
            int shift = 0;
            sbyte lastBit = 0;
            for (int i = 0; i < len - 1; i++) {
                int nextBits = ((((int)in_Renamed[i]) & 0x7f) << (shift + 1)) | ((((int)in_Renamed[i + 1]) & 0x7f) >> (6 - shift));
                out_Renamed[j++] = (sbyte)nextBits;
                shift++;
                // Eight packed bytes yield seven output bytes, so after seven outputs the extra
                // i++ skips the byte whose bits have all been consumed.
                if ((shift % 7) == 0) {
                    shift = 0;
                    i++;
                }
            }
            return out_Renamed;
        }
		
        /// <summary>
        /// b &amp; 0xf0 is evaluated as an int in 0..240, so high is a 0..15 nibble; both nibbles
        /// become uppercase hex digits, so -1 gives "FF" and 10 gives "0A".
        /// </summary>
        public static System.String toString(sbyte b) {
            int high = SupportClass.URShift((b & 0xf0), 4);
            int low = (b & 0x0f);
            char[] hex = new char[2];
            if (high < 10) hex[0] = (char) ('0' + high); else hex[0] = (char) ('A' + high - 10);
            if (low < 10) hex[1] = (char) ('0' + low); else hex[1] = (char) ('A' + low - 10);
            return new System.String(hex);
        }
		
        /// <summary>
        /// Writes the array length, then each byte as two hex digits followed by a tab, breaking
        /// the line after every eighth byte.
        /// </summary>
        public static void  print(sbyte[] data) {
            System.Console.Out.WriteLine("print data : " + data.Length);
            for(int i=0; i<data.Length; i++){
                System.Console.Out.Write(toString(data[i]));
                System.Console.Out.Write('\t');
                if (i % 8 == 7)
		          System.Console.Out.WriteLine();
            }
	        System.Console.Out.WriteLine();
        }

        /// <summary>
        /// Encryption packs the input with p1 before splitting it. Decryption applies p2 only to
        /// the joined block outputs, because p2's eight-byte pattern does not line up with block
        /// boundaries. Empty input gives an empty result.
        /// </summary>
        public virtual sbyte[] process(sbyte[] in_Renamed) {
            System.IO.MemoryStream baos = new System.IO.MemoryStream(1024);
            if (forEncryption) {
                in_Renamed = p1(in_Renamed);
            }
            try {
                int i = 0;
                while (i < in_Renamed.Length) {
                    // Full blocks are taken while more than one block remains, and the rest goes
                    // out as a final block; 300 packed bytes with 127-byte blocks become 127, 127
                    // and 46.
                    if (in_Renamed.Length - i - inputBlockSize > 0) {
                        sbyte[] tmp;
                        tmp = processBlock(in_Renamed, i, inputBlockSize);
                        baos.Write(SupportClass.ToByteArray(tmp), 0, tmp.Length);
                        i += inputBlockSize;
                    }
                    else {
                        sbyte[] tmp;
                        tmp = processBlock(in_Renamed, i, in_Renamed.Length - i);
                        baos.Write(SupportClass.ToByteArray(tmp), 0, tmp.Length);
                        i = in_Renamed.Length;
                    }
                }
            } catch (System.IO.IOException) {
            }
            sbyte[] res = SupportClass.ToSByteArray(baos.ToArray());
            if (!forEncryption) {
                res = p2(res);
            }
            return res;
        }
		
		/// <summary>
		/// Copies len bytes starting at offset, so only that slice is processed.
		/// </summary>
		public virtual sbyte[] process(sbyte[] in_Renamed, int offset, int len) {
			sbyte[] tmp = new sbyte[len];
			
			System.Array.Copy(in_Renamed, offset, tmp, 0, len);
			
			return process(tmp);
		}
		
        private sbyte[] processBlock(sbyte[] in_Renamed, int offset, int len) {
            sbyte[] tmp = new sbyte[len];

            System.Array.Copy(in_Renamed, offset, tmp, 0, len);

            // The block is read as a non-negative big integer (sign 1) before exponentiation.
            BigInteger input = new BigInteger(1, SupportClass.ToByteArray(tmp));
            sbyte[] result = SupportClass.ToSByteArray(input.modPow(exponent, modulus).toByteArray());

            // Encrypted blocks are forced to exactly outputBlockSize bytes, either by dropping one
            // extra leading zero or by left-padding with zeros, so decryption can cut the
            // ciphertext at fixed boundaries.
            if (forEncryption) {
                if (result[0] == 0 && result.Length > outputBlockSize) {
                    sbyte[] tmp2 = new sbyte[result.Length - 1];
                    System.Array.Copy(result, 1, tmp2, 0, tmp2.Length);
                    result = tmp2;
                }
                else if (result.Length < outputBlockSize) {
                    sbyte[] tmp2 = new sbyte[outputBlockSize];
                    System.Array.Copy(result, 0, tmp2, tmp2.Length - result.Length, result.Length);
                    result = tmp2;
                }
            }
            else {
                // A leading zero byte is dropped from decrypted blocks; since p1 set 0x80 on every
                // packed byte, the real first byte of a recovered block is never zero.
                if (result[0] == 0) {
                    sbyte[] tmp2 = new sbyte[result.Length - 1];
                    System.Array.Copy(result, 1, tmp2, 0, tmp2.Length);
                    result = tmp2;
                }
            }
            return result;
        }
		
		/// <summary>
		/// Direction flag read by process and processBlock; it stays false until init sets it.
		/// </summary>
		private bool forEncryption = false;
	}
}
