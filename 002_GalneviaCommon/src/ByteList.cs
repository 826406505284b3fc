/*
 * Gathers byte arrays in the order they are added and presents them as one IBuffer. Length is a
 * running total kept up to date by Add, and WriteToStream and ToByteArray both replay the chunks
 * in insertion order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Galnevia.Common
{
	public class ByteList : IBuffer
	{
		#region ######## fields ########
		private List<byte[]> dataList = new List<byte[]>();
		private int iLength = 0;
		#endregion
		
		#region ######## properties ########
		public int Length
		{
			get
			{
				return iLength;
			}
		}
		#endregion
		
		#region ######## methods ########
		public void WriteToStream(Stream ostream)
		{
			foreach(byte[] data in dataList)
			{
				ostream.Write(data, 0, data.Length);
			}
		}
		
		public byte[] ToByteArray()
		{
			byte[] data = new byte[ iLength ];
			int index = 0;
			foreach(byte[] bs in dataList)
			{
				Array.Copy(bs, 0, data, index, bs.Length);
				index += bs.Length;
			}
			return data;
		}
		#endregion
		
		public void Add(byte[] bytes)
		{
			iLength += bytes.Length;
			// Only the array reference is kept, so later changes to the caller's array show up in
			// the output.
			dataList.Add(bytes);
		}
	}
}
