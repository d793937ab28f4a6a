/*
 * Serializes a CellSet as text by handing it to CellSetWriter1, either into a caller's TextWriter
 * (optionally with a prefix) or into a new GBK-encoded file. addTilde passes a string through
 * Escape.addEscAndQuote with its flag set to true.
 */
using System;
using System.IO;
using System.Text;
using com.fenterel.bases.util;

namespace com.fenterel.report.cellset
{
	/// <summary>
	/// CellSet writer
	/// </summary>
	public class CellSetWriter
	{
		internal CellSet cellset;

		public CellSetWriter(CellSet cs)
		{
			this.cellset = cs;
		}

		public virtual void write(TextWriter pw)
		{
			new CellSetWriter1(this.cellset).write(pw);
		}

		public virtual void write(System.String fileName)
		{
			// FileMode.Create makes a new file or empties an existing one. The writer is closed
			// only after write returns normally.
			StreamWriter pw = new StreamWriter(new FileStream(fileName,FileMode.Create), Encoding.GetEncoding("GBK"));			
			write(pw);
			pw.Close();
		}

		public virtual void write(TextWriter pw, System.String prefix)
		{
			new CellSetWriter1(this.cellset, prefix).write(pw);
		}

		internal static System.String addTilde(System.String src)
		{
			src = Escape.addEscAndQuote(src, true);
			return src;
		}
	}
}
