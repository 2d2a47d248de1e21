using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.ZLib
{
	/// <summary>
	/// Reads the data of one zlib stream (RFC 1950); what follows the stream is not read
	/// </summary>
	internal class ZInputStream : System.IDisposable
	{
		private DeflateStream inflate;

		internal ZInputStream(Stream input)
		{
			int cmf = input.ReadByte();
			int flg = input.ReadByte();
			// deflate, a window of 32K at most, no preset dictionary and a header that is a multiple of 31
			if (flg < 0 || (cmf & 0x0F) != 8 || (cmf >> 4) > 7 || (flg & 0x20) != 0 || (cmf * 256 + flg) % 31 != 0)
				throw new ZStreamException("incorrect header check");
			inflate = new DeflateStream(input, CompressionMode.Decompress, true);
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			try
			{
				return inflate.Read(buffer, offset, count);
			}
			catch (System.Exception e) when (e is InvalidDataException || e is IOException)	// the framework's, and Mono's
			{
				throw new ZStreamException(e.Message);
			}
		}

		public void Dispose()
		{
			inflate.Dispose();
		}
	}
}
