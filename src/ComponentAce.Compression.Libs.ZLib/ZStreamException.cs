/*
 * Reports bad zlib headers and failed inflation reads as IOException.
 */
namespace ComponentAce.Compression.Libs.ZLib
{
	internal class ZStreamException : System.IO.IOException
	{
		internal ZStreamException(string message) : base(message)
		{
		}
	}
}
