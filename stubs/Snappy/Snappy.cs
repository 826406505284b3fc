// Replacement for Snappy.Sharp (not served): the two calls that StringCompressor makes, handing
// on to the served IronSnappy.
using System;

namespace Snappy.Sharp
{
	public static class Snappy
	{
		public static byte[] Compress(byte[] data)
		{
			return IronSnappy.Snappy.Encode(data);
		}

		public static byte[] Uncompress(byte[] compressed, int offset, int length)
		{
			return IronSnappy.Snappy.Decode(new ReadOnlySpan<byte>(compressed, offset, length));
		}
	}
}
