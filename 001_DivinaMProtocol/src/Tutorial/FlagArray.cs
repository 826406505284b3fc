/*
 * Bit-flag store over an int array, where flag n lives in bit n % 32 of element n / 32. CheckFlag
 * and UpdateFlag read and write single bits, SetInt32 and GetInt32 move whole elements, and
 * isEmpty reports whether every bit is clear. The array-taking constructor keeps the caller's
 * array without copying it, so writes show through both references.
 */
using JsonFx.Json;
using System;


namespace DivinaMProtocol.Tutorial
{
	/// <summary>
	/// 參考 FlagArray.cs 修改的工具
	/// </summary>
	public class FlagArray
	{
		private int[] intValues;
		
		///<summary>
		/// con
		///</summary>
		public FlagArray(int num)
		{
			intValues = new int[num];
		}
		
		///<summary>
		/// con
		///</summary>
		public FlagArray(int[] flags)
		{
			// A null array here makes the members throw when they read Length.
			intValues = flags;
		}
		
		/// <summary>
		/// 是否有值為TRUE
		/// </summary>
		public bool isEmpty
		{
			get
			{
				int num = intValues.Length;
				for (int loop = 0; loop < num; ++loop)
				{
					int tempInt = intValues[loop];
					if (tempInt != 0)
						return false;
				}
				
				return true;
			}
		}
		
        /// <summary> 
        /// 拿出某一位欄位 
        /// </summary> 
        public bool CheckFlag(int position)
        {
			if (position < 0)
			{
				return false;
			}
			
            bool result = false; 
            // For example, position 37 gives index 1 and shift 5; positions past the array read as
            // false.
            int index = position / 32; 
            int shift = position % 32; 
            if (index < intValues.Length) 
            { 
                // The & 0x1 drops the sign bits that >> copies in for negative ints, so bit 31
                // reads correctly.
                int flagBits = (intValues[index] >> shift) & 0x1; 
                result = flagBits != 0; 
            }
			
            return result; 
        }
		
        /// <summary> 
        /// 設定某一位欄位 
        /// </summary> 
        public bool UpdateFlag(int position, bool isActive) 
        { 
			if (position < 0)
			{
				return false;
			}
			
            int index = position / 32; 
            if (index >= intValues.Length) 
            { 
                return false; 
            } 
            int bitDef; 
            int tmpFlags = 0; 
            // & 0x1F equals % 32 here because position is non-negative.
            bitDef = position & 0x1F; 
            tmpFlags = intValues[index]; 
            int flagMask = (0x00000001 << bitDef); 
            if (isActive) 
            { 
                tmpFlags = tmpFlags | flagMask; 
            } 
            else 
            { 
                tmpFlags = tmpFlags & ~flagMask; 
            }
			
			// 更新值
            intValues[index] = tmpFlags; 
			
            return true; 
        } 
		
		/// <summary>
		/// 設定某flag值 (此版本需確定證明position在範圍內)
		/// </summary>
		///<param name="index">flag位置</param>
		///<param name="value">設定值</param>
		public void SetInt32(int index, int value)
		{
			// Out-of-range indices are ignored silently, with no return value to report it.
			if (index >= 0 && index < intValues.Length)
			{
				intValues[index] = value;
			}
		}
		
		/// <summary>
		/// 取得某flag值
		/// </summary>
		///<param name="index">flag位置</param>
		///<return>Int32</return>
		public int GetInt32(int index)
		{
			if (index < 0 || index >= intValues.Length)
			{
				return 0;
			}
			
			return intValues[index];
		}
	}
}
