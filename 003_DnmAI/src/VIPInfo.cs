using System.Collections.Generic;
using DivinaMProtocol;

/// <summary>
/// 不同VIP等級對應的功能訊息
/// </summary>
public class VIPInfo
{	
	/// <summary>
    /// VIP等級
	/// </summary>
	private int level;
	
	/// <summary>
    /// VIP功能對應
	/// </summary>
    private Dictionary<VIPFunction, int> functionMap;
	
	/// <summary>
	/// 建構子
	/// </summary>
    /// <param name="level">VIP等級</param>
	public VIPInfo(int level)
	{
		this.level = level;
        this.functionMap = new Dictionary<VIPFunction, int>();
	}

    #region Property
    /// <summary>
    /// VIP等級
    /// </summary>
	public int Level
	{
		get
		{
			return level;
		}
	}
    #endregion

    #region Public Method
    /// <summary>
    /// 是否包含指定的功能
    /// </summary>
    /// <param name="type">種類</param>
    /// <returns>是或否</returns>
    public bool ContainsFunction(VIPFunction type)
	{
        return functionMap.ContainsKey(type);
	}

    /// <summary>
    /// 取得VIP功能數值
    /// </summary>
    /// <param name="type">種類</param>
    /// <returns>數值</returns>
    public int GetFunctionValue(VIPFunction type)
    {
		// A perk missing from the map counts as 0.
		if (!functionMap.ContainsKey(type))
        {
            return 0;
        }
        return functionMap[type];
    }

	/// <summary>
	/// 加入功能
	/// </summary>
	/// <param name="type">種類</param>
	/// <param name="val">數值</param>
	public void AddFunction(VIPFunction type, int val)
	{
        // A duplicate perk type overwrites the earlier value with a warning, so the last row wins.
        if (!functionMap.ContainsKey(type))
        {
            functionMap.Add(type, val);
        }
        else
        {
            UnityEngine.Debug.LogWarning("加入相同的類型, 覆蓋既有的, type=" + type);
            functionMap[type] = val;
        }
	}
    #endregion
}
