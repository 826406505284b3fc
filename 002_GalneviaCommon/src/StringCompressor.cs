/*
 * Converts between UTF-8 text and compressed bytes with Snappy or GZip, and offers byte-array
 * overloads underneath the string ones. A null or empty string compresses to null, and a null
 * input decompresses to an empty string. So for "" the round trip is "" → null → "".
 */
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using System.IO;
using Snappy.Sharp;
using SnappyCompressor = Snappy.Sharp.Snappy;

namespace Galnevia.Common
{
    public static class StringCompressor
    {
        /// <summary>
        /// This is the level handed to SetLevel on every GZip compression. It is shared by all
        /// callers.
        /// </summary>
        static private int GZipCompressLevel = 1;

        static public byte[] SnappyCompress(byte[] sourceData)
        {
            if (sourceData == null)
                return null;

            return SnappyCompressor.Compress(sourceData);
        }

        static public byte[] SnappyCompress(string text)
        {
            // An empty string returns null rather than a compressed empty payload, which matches
            // the empty-string result of decompressing null.
            if (string.IsNullOrEmpty(text))
                return null;

            byte[] data = Encoding.UTF8.GetBytes(text);
            return SnappyCompress(data);
        }

        static public string SnappyDecompress(byte[] compressedBinary)
        {
            if (compressedBinary == null)
                return string.Empty;
            
            return SnappyDecompress(compressedBinary, 0, compressedBinary.Length);
        }

        static public string SnappyDecompress(byte[] compressedBinary, int offset, int length)
        {
            if (compressedBinary == null)
                return string.Empty;   

            // Unlike the GZip path, this call has no catch, so a malformed Snappy input raises its
            // exception to the caller.
            byte[] data = SnappyCompressor.Uncompress(compressedBinary, offset, length);
            return Encoding.UTF8.GetString(data);
        }




		/// <summary> 
		/// 将传入的二进制字符串资料以GZip算法压缩 
		/// </summary> 
		/// <param name="sourceData">原始二进制字符串资料</param> 
		/// <returns>压缩后的二进制字符串数据</returns> 
		static public byte[] GZipCompress(byte[] sourceData)
		{
            if (sourceData == null)
                return null;

			MemoryStream memory = new MemoryStream();

			using (GZipOutputStream gzip = new GZipOutputStream(memory))
			{
                gzip.SetLevel(GZipCompressLevel);
				gzip.Write(sourceData, 0, sourceData.Length);
				// Closing finishes the GZip stream and writes its trailer. MemoryStream.ToArray
				// still returns the bytes after the underlying stream is closed.
				gzip.Close();
			}

			return memory.ToArray();
		}

        static public byte[] GZipCompress(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            byte[] data = Encoding.UTF8.GetBytes(text);
            return GZipCompress(data);
        }
		
		/// <summary> 
		/// 将传入的二进制字符串资料以GZip算法解压缩 
		/// </summary> 
		/// <param name="compressedBinary">压缩后的二进制字符串资料</param> 
		/// <returns>解压缩后的二进制字符串数据</returns> 
		static public string GZipDecompress(byte[] compressedBinary)
		{
            if (compressedBinary == null)
                return string.Empty;

            return GZipDecompress(compressedBinary, 0, compressedBinary.Length);
		}
		
		static public string GZipDecompress(byte[] compressedBinary, int offset, int length)
		{
            if (compressedBinary == null)
                return string.Empty;

			// Any failure while reading, such as bad GZip data or an out-of-range offset, is
			// caught and turned into an empty string.
			try
			{
				MemoryStream memory = new MemoryStream();
				
				using ( GZipInputStream gzip = 
                    new GZipInputStream(new MemoryStream(compressedBinary, offset, length, false)))
				{
                    int count = 0;

                    byte[] buf = new byte[1024];
					// Reads until Read returns 0, copying at most 1024 bytes per pass into the
					// output stream.
					while( ( count = gzip.Read( buf, 0, buf.Length ) ) != 0 )
					{
                        memory.Write(buf, 0, count);
					}
				}

				return Encoding.UTF8.GetString(memory.ToArray());
			}
			catch
			{
				return string.Empty;
			}
		}
    }
}
