/*
 * Holds the client-side state of the world tree. Startup reads limits and prices from constant
 * data, Initialize registers one handler per response type, and each handler checks the result
 * code, updates the cached WorldTreeInfo and notifies listeners, or shows an error popup. Handlers
 * that replace or reset info go through UpdateWorldTree, which also rebuilds the current skill and
 * raises NotifyCountChangedEvent; the three handlers that patch a single field raise only
 * InfoChangedEvent. Static helpers, ListEnergyPhase and CalculateLevel read constant-data tables
 * for prices, transfer costs and energy thresholds.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.WorldTree;
using Galnevia.Common;

/// <summary>
/// 世界树的管理
/// </summary>
public sealed class WorldTreeModule : ModuleBase<WorldTreeModule>, INotifyCounter
{
	/// <summary>
	/// 培育的所需金币的ID
	/// </summary>
	public static readonly int[] GrowPriceIDs =new int[]{ 58, 59, 60, 61, 62, 63 };

	/// <summary>
	/// 抛光的消耗增加的比率
	/// </summary>
	private const int TRANSFER_RATE_DATA_ID = 2;

	/// <summary>
	/// 能量槽满值
	/// </summary>
	public const int MAX_ENERGY_PHASE = 6;

	/// <summary>
	/// 最大等级
	/// </summary>
	private const int VARIABLE_MAX_LEVEL = 64;

	/// <summary>
	/// 世界树信息
	/// </summary>
	public event Action<WorldTreeInfo> InfoChangedEvent;

	/// <summary>
	/// 剩余免费次数变化
	/// </summary>
	public event Action NotifyCountChangedEvent;

	/// <summary>
	/// 最大能量值
	/// </summary>
	public int MaxEnergy
	{
		get { return maxEnergy; }
	}

	/// <summary>
	/// 世界树信息
	/// </summary>
	public WorldTreeInfo Info
	{
		get { return info; }
	}

	/// <summary>
	/// 世界树的等级
	/// </summary>
	public int NowLevel
	{
		get { return info != null ? info.level:0; }
	}

	/// <summary>
	/// 最大等级
	/// </summary>
	public byte MaxLevel
	{
		get { return maxLevel; }
	}

	/// <summary>
	/// 世界树中包含的主公技能
	/// </summary>
	public SkillItem NowSkill
	{
		get { return nowSkill; }
	}

	/// <summary>
	/// 重新加满能量剩余的价格
	/// </summary>
	public int DoublePrice
	{
		get { return doublePrice; }
	}

	/// <summary>
	/// 每天免费培育次数上限
	/// </summary>
	public int MaxFreeNum
	{
		// The daily free limit is the base value from Startup plus the current VIP bonus, read
		// fresh on each access.
		get { return maxFreeNum + ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(VIPFunction.WorldTreeBlessCount); }
	}

	/// <summary>
	/// 世界树光效
	/// </summary>
	public string WorldTreeFx01 { get { return "U_MAIN_035_FX_01"; } }
	
	/// <summary>
	/// 世界树光效
	/// </summary>
	public string WorldTreeFx02 { get { return "U_MAIN_035_FX_02"; } }
	
	/// <summary>
	/// 收获技能的光效
	/// </summary>
	public string HarvestFx01 { get { return "U_MAIN_035_FX_04"; } }
	
	/// <summary>
	/// 收获技能的光效
	/// </summary>
	public string HarvestFx02 { get { return "U_MAIN_035_FX_05"; } }
	
	/// <summary>
	/// 剩余的免费耕种世界树次数
	/// </summary>
	public int NotifyCount
	{
		get
		{
			// For example, a base of 3, a VIP bonus of 2 and a FreeCount of 1 give 4 remaining;
			// before any info arrives the result is 0.
			return info!=null ? MaxFreeNum - info.FreeCount : 0;
		}
	}
	
	private int maxEnergy;

	private WorldTreeInfo info;

	private byte maxLevel;

	private SkillItem nowSkill;

	private int doublePrice;

	private int maxFreeNum;

	/// <summary>
	/// 获得指定的技能种类培育所需的金币
	/// </summary>
	/// <param name="skillGroup">技能种类</param>
	/// <returns>所需金币的价格</returns>
	public static int GetGrowPrice(int skillGroup)
	{
		// Out-of-range groups cost 0; group 2 maps to ID 60 and returns that variable's value.
		if (skillGroup < 0 || skillGroup >= GrowPriceIDs.Length)
		{
			return 0;
		}

		int id = GrowPriceIDs[skillGroup];
		return ConstDataUtil.GetIVariable(id);
		
	}

	/// <summary>
	/// 获得抛光时需要消耗的武将数量
	/// </summary>
	/// <param name="sourceRare"></param>
	/// <param name="targetRare"></param>
	/// <returns></returns>
	public static int GetTransferRate(int sourceRare, int targetRare)
	{
		DataRow row = ConstDataUtil.DataReader.GetRow(66, TRANSFER_RATE_DATA_ID);
		int initValue = row.Field<int>("n_IMMOLATION_"+sourceRare);//初始消耗值
		float increaseValue = row.Field<float>("f_VALUE_2");//浮动比率
		// The cost is initValue × rate^(targetRare - 1), rounded. An init of 2, a rate of 1.5 and
		// a targetRare of 3 give 4.5, which Math.Round's default to-even rounding turns into 4; a
		// targetRare of 1 returns initValue.
		return (int)Math.Round(initValue * Math.Pow(increaseValue, (targetRare - 1)));
	}
	
	/// <summary>
	/// 启动事件
	/// </summary>
	public override void Startup()
	{
		maxFreeNum = ConstDataUtil.GetIVariable("RE_LEADERSKILL_FREE");//每天最大免费培育次数：n次
		doublePrice = ConstDataUtil.GetIVariable("RE_LEADERSKILL_DOUBLECOST");//直接加满能量条需要几钻石
		// The value is stored as a byte, so only values from 0 to 255 survive the cast intact.
		maxLevel = (byte)ConstDataUtil.GetIVariable("RE_LEADERSKILL_MAXRANGE");//最高等级值
		maxEnergy = ConstDataUtil.GetIVariable(222);//最大能量值
	}
	
	public override void Initialize()
	{
		// Each handler casts its argument to the matching response type and ignores anything else.
		RegisterCommandHandler<GetWorldTreeInfoReq>(UpdateWorldTreeHandler);
		RegisterCommandHandler<GrowUpReq>(GrowUpHandler);
		RegisterCommandHandler<HarvestSkillReq>(HarvestSkillHandler);
		RegisterCommandHandler<ReplaceLeaderSkillReq>(ReplaceLeaderSkillHandler);
		RegisterCommandHandler<AbortHarvestSkillReq>(AbortHarvestSkillHandler);
		RegisterCommandHandler<TransferLeaderSkillReq>(TransLeaderSkillHandler);
		RegisterCommandHandler<RefreshTransferRateReq>(RefreshTransRateHandler);
		RegisterCommandHandler<ManureReq>(ManureHandler);
	}

	/// <summary>
	/// 卸载
	/// </summary>
	public override void Dispose()
	{
		InfoChangedEvent = null;
		base.Dispose();
	}
	
	/// <summary>
	/// 重置每日数据
	/// </summary>
	public override void ResetDaily()
	{
		if (info != null)
		{
			// Only the cached counter is zeroed here; no event is raised.
			info.FreeCount = 0;
		}
	}
	
	/// <summary>
	/// 重置抛光数值
	/// </summary>
	/// <param name="obj"></param>
	private void RefreshTransRateHandler(object obj)
	{
		RefreshTransferRateRes res = obj as RefreshTransferRateRes;
		if (res == null)
		{
			return;
		}
		
		if (res.iResultValue == Response_Result.succes_WorldTree)
		{
			// The single-field handlers assume info already holds data from an earlier full
			// response.
			info.TransRate = res.iTransRate;
			
			if (InfoChangedEvent != null)
			{
				InfoChangedEvent(info);
			}
		}
		else
		{
			PopupError(res.iResultValue);
		}
	}
	
	/// <summary>
	/// 施肥
	/// </summary>
	/// <param name="obj"></param>
	private void ManureHandler(object obj)
	{
		ManureRes res = obj as ManureRes;
		if (res == null)
		{
			return;
		}
		
		if (res.iResultValue == Response_Result.succes_WorldTree)
		{
			info.Energy = res.Energy;
			
			if (InfoChangedEvent != null)
			{
				InfoChangedEvent(info);
			}
		}
		else
		{
			PopupError(res.iResultValue);
		}
	}
	
	/// <summary>
	/// 抛光起效
	/// </summary>
	/// <param name="obj"></param>
	private void TransLeaderSkillHandler(object obj)
	{
		TransferLeaderSkillRes res = obj as TransferLeaderSkillRes;
		if (res == null)
		{
			return;
		}
		
		if (res.iResultValue == Response_Result.succes_WorldTree)
		{
			info.TransRate = res.TransRate;
			
			if (InfoChangedEvent != null)
			{
				InfoChangedEvent(info);
			}
		}
		else
		{
			PopupError(res.iResultValue);
		}
	}
	
	/// <summary>
	/// 更换技能
	/// </summary>
	/// <param name="obj"></param>
	private void ReplaceLeaderSkillHandler(object obj)
	{
		ReplaceLeaderSkillRes res = obj as ReplaceLeaderSkillRes;
		if (res == null)
		{
			return;
		}
		
		if (res.iResultValue == Response_Result.succes_WorldTree)
		{
			// Clearing LastLeaderSkill locally makes UpdateWorldTree set nowSkill to null.
			info.level = 0;
			info.LastLeaderSkill = 0;
			UpdateWorldTree();
		}
		else
		{
			PopupError(res.iResultValue);
		}
	}
	
	/// <summary>
	/// 收获主公技能
	/// </summary>
	/// <param name="obj"></param>
	private void HarvestSkillHandler(object obj)
	{
		HarvestSkillRes res = obj as HarvestSkillRes;
		if (res == null)
		{
			return;
		}
		
		if (res.iResultValue == Response_Result.succes_WorldTree)
		{
			info = res.Info;
			UpdateWorldTree();
		}
		else
		{
			PopupError(res.iResultValue);
		}
	}
	
	/// <summary>
	/// 请求世界树信息
	/// </summary>
	/// <param name="obj"></param>
	private void UpdateWorldTreeHandler(object obj)
	{
		GetWorldTreeInfoRes res = obj as GetWorldTreeInfoRes;
		if (res == null)
		{
			return;
		}
		
		if (res.iResultValue == Response_Result.succes_WorldTree)
		{
			info = res.Info;
			UpdateWorldTree();
		}
		else
		{
			PopupError(res.iResultValue);
		}
	}
	
	/// <summary>
	/// 世界树培育
	/// </summary>
	/// <param name="obj"></param>
	private void GrowUpHandler(object obj)
	{
		GrowUpRes res = obj as GrowUpRes;
		if (res == null)
		{
			return;
		}
		
		if (res.iResultValue == Response_Result.succes_WorldTree)
		{
			info = res.Info;
			UpdateWorldTree();
		}
		else
		{
			PopupError(res.iResultValue);
		}
	}
	
	/// <summary>
	/// 放弃技能获得
	/// </summary>
	/// <param name="obj"></param>
	private void AbortHarvestSkillHandler(object obj)
	{
		AbortHarvestSkillRes res = obj as AbortHarvestSkillRes;
		if (res == null)
		{
			return;
		}
		
		if (res.iResultValue == Response_Result.succes_WorldTree)
		{
			info = res.Info;
			UpdateWorldTree();
		}
		else
		{
			PopupError(res.iResultValue);
		}
	}

	/// <summary>
	/// 更新世界树
	/// </summary>
	private void UpdateWorldTree()
	{
		// A LastLeaderSkill of 0 or less, or no info at all, means there is no current skill.
		if (info != null && info.LastLeaderSkill > 0)//有主公技
		{
			nowSkill = SkillItem.Create(info.LastLeaderSkill, false);
		}
		else
		{
			nowSkill = null;
		}
		if (InfoChangedEvent != null)
		{
			InfoChangedEvent(info);
		}
		if (NotifyCountChangedEvent != null)
		{
			NotifyCountChangedEvent();
		}
	}

	/// <summary>
	/// 获得能量阶段的集合
	/// </summary>
	/// <param name="from">起始世界树等级</param>
	/// <param name="to">最终世界树等级</param>
	/// <returns>世界树的等级的集合</returns>
	public List<float> ListEnergyPhase(int from, int to)
	{
		List<float> list = new List<float>();

		// This local re-reads the value and shadows the field; every fraction is divided by it.
		int maxEnergy = ConstDataUtil.GetIVariable(222);
		const int basePhase = 227;

		if (from < 1)
		{
			from = 1;
		}
		if (to > MAX_ENERGY_PHASE)
		{
			to = MAX_ENERGY_PHASE;
		}

		from--;
		// Converts the range to zero-based offsets from ID 227. For example, from 0 and to 3 clamp
		// to 1..3, become offsets 0..2, and read IDs 227, 228 and 229; a from greater than to
		// gives an empty list.
		to--;
		for (int i = from; i <= to; i++)
		{
			var energy = ConstDataUtil.GetIVariable(basePhase + i);
			list.Add((float)energy / (float)maxEnergy);
		}
		
		return list;
	}

	/// <summary>
	/// 计算当前等级
	/// </summary>
	public int CalculateLevel(float energy)
	{
		int level = 0;
		// Checked from the top, so the first threshold passed wins. Level 1 needs energy at or
		// above the ID 227 value, while higher levels need energy strictly above IDs 228 to 232.
		// Energy exactly equal to the 228 value falls through to the level 1 test.
		if (energy > ConstDataUtil.GetIVariable(232))
		{
			level = 6;
		}
		else if (energy > ConstDataUtil.GetIVariable(231))
		{
			level = 5;
		}
		else if (energy > ConstDataUtil.GetIVariable(230))
		{
			level = 4;
		}
		else if (energy > ConstDataUtil.GetIVariable(229))
		{
			level = 3;
		}
		else if (energy > ConstDataUtil.GetIVariable(228))
		{
			level = 2;
		}
		else if (energy >= ConstDataUtil.GetIVariable(227))
		{
			level = 1;
		}

		return level;
	}
}
