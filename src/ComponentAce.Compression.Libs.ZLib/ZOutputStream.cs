using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.ZLib
{
	/// <summary>
	/// Writes one zlib stream (RFC 1950) into the output, which is left open
	/// </summary>
	internal class ZOutputStream : System.IDisposable
	{
		private Stream output;
		private DeflateStream deflate;
		private long adler = 1L;

		internal ZOutputStream(Stream output, int level)
		{
			this.output = output;
			output.WriteByte(0x78);		// deflate with a 32K window
			output.WriteByte(0xDA);		// maximum compression, and the header check
			deflate = new DeflateStream(output, level == 0 ? CompressionLevel.NoCompression : CompressionLevel.Optimal, true);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			adler = Adler32.GetAdler32Checksum(adler, buffer, offset, count);
			deflate.Write(buffer, offset, count);
		}

		public void Finish()
		{
			if (deflate == null)
				return;
			deflate.Dispose();
			deflate = null;
			for (int shift = 24; shift >= 0; shift -= 8)	// the Adler-32 of the data, high byte first
				output.WriteByte((byte)(adler >> shift));
		}

		public void Dispose()
		{
			Finish();
		}
	}
}
