/*
 * Checks ZOutputStream and ZInputStream against each other. Writes in two calls must round-trip.
 * Reading must stop at the end of the zlib stream even when bytes follow it. The stream must begin
 * with the header 0x78 0xDA and end with the Adler-32 of the data. Input that is not zlib, or
 * whose deflate data is bad, must come out as ZStreamException.
 */
using System.IO;
using ComponentAce.Compression.Libs.ZLib;
using Xunit;

namespace SyriLio.Tests
{
    public class ZLibTests
    {
        [Fact]
        public void RoundTripStopsAtTheEndOfTheStreamAndLeavesTheOutputOpen()
        {
            var data = new byte[10000];
            new System.Random(7).NextBytes(data);
            var ms = new MemoryStream();
            using (var z = new ZOutputStream(ms, 9))
            {
                z.Write(data, 0, 4000);
                // The checksum goes on across both writes, so splitting the data must not change
                // the result.
                z.Write(data, 4000, 6000);
                // Dispose calls Finish again, which then returns at once because deflate is null.
                z.Finish();
            }
            ms.Write(new byte[] { 9, 9, 9, 9 }, 0, 4);      // what File.AddFile writes after the stream

            ms.Position = 0;
            var read = new MemoryStream();
            using (var z = new ZInputStream(ms))
            {
                var buf = new byte[2048];
                int n;
                // Read returns 0 at the end of the deflate data, so the Adler-32 and the four
                // extra bytes never reach the output.
                while ((n = z.Read(buf, 0, buf.Length)) != 0)
                {
                    read.Write(buf, 0, n);
                }
            }
            Assert.Equal(data, read.ToArray());
        }

        [Fact]
        public void TheStreamEndsWithTheAdler32OfTheData()
        {
            var ms = new MemoryStream();
            using (var z = new ZOutputStream(ms, 9))
            {
                z.Write(System.Text.Encoding.ASCII.GetBytes("Wikipedia"), 0, 9);
            }
            byte[] zlib = ms.ToArray();
            Assert.Equal(new byte[] { 0x78, 0xDA }, new[] { zlib[0], zlib[1] });
            // The known Adler-32 of "Wikipedia", high byte first, as Finish writes it.
            Assert.Equal(new byte[] { 0x11, 0xE6, 0x03, 0x98 }, new[] { zlib[zlib.Length - 4], zlib[zlib.Length - 3], zlib[zlib.Length - 2], zlib[zlib.Length - 1] });
        }

        [Theory]
        [InlineData(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 })]        // not zlib: a GIF's first bytes
        [InlineData(new byte[] { 0x78, 0x9C, 0xFF, 0xFF, 0xFF, 0x12, 0x34 })]  // a zlib header, then no deflate data
        public void DataThatIsNotZlibThrowsZStreamException(byte[] data)
        {
            // The GIF bytes fail in the constructor, since 0x47's low nibble is 7, not 8. 0x78
            // 0x9C passes the check, as 0x789C is 996 times 31, so its failure comes from Read and
            // is turned into ZStreamException there.
            Assert.Throws<ZStreamException>(() =>
            {
                using (var z = new ZInputStream(new MemoryStream(data)))
                {
                    z.Read(new byte[100], 0, 100);
                }
            });
        }
    }
}
