/*
 * Computes an Adler-32 checksum of a byte range, continuing from a running value passed in. The
 * input keeps two sums: s1 adds up the bytes and s2 adds up each successive s1. The bytes are
 * summed in blocks, and both sums are reduced modulo BASE after each block.
 */
namespace ComponentAce.Compression.Libs.ZLib
{
	internal class Adler32
	{
		const int BASE = 65521; // largest prime smaller than 65536 
		/// <summary>
		/// Largest number of bytes summed before both sums are reduced modulo BASE.
		/// </summary>
		const int NMAX = 5552;

		internal static long  GetAdler32Checksum(long adler, byte[] buf, int index, int len)
		{
			// With no buffer the result is 1, the checksum's starting value.
			if (buf == null)
			{
				return 1L;
			}

			// The running value keeps s1 in its low 16 bits and s2 in its high 16 bits.
			long s1 = adler & 0xffff;
			long s2 = (adler >> 16) & 0xffff;
			
			int k;

			while (len > 0) 
			{
				if(len < NMAX)
					k = len;
				else
					k = NMAX;
				// For example, len 12000 is processed as blocks of 5552, 5552 and 896 bytes.
				len -= k;

				while (k >= 16)
				{
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;
					s1 += buf[index++]&0xff; 
					s2 += s1;

					k -= 16;
				}
				if (k != 0) 
				{
					do
					{
						s1 += buf[index++]&0xff;
						s2 += s1;
					}
					while (--k != 0);
				}
				s1 %= BASE;
				s2 %= BASE;
			}

			// Repacks the two reduced sums into the same layout as the incoming value.
			return (s2 << 16) | s1;
		}
	}
}
