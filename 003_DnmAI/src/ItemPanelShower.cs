using System.Collections.Generic;
using DivinaMProtocol;


/// <summary>
/// 道具界面详细信息
/// </summary>
public class ItemPanelShower
{
    /// <summary>
    /// 背包中的道具列表
    /// </summary>
    public List<BackpackItem> listItem;

    /// <summary>
    /// 筛选列表
    /// </summary>
    public List<BackpackFilter> listFilter;

    /// <summary>
    /// 选中的物品id列表
    /// </summary>
    public List<long> SelectedList = new List<long>();

    /// <summary>
    /// IDs that are kept out of the list.
    /// </summary>
    public List<long> ExcludeList = new List<long>();

    /// <summary>
    /// 要从背包列表删除的道具ID，比如装备强化时，被强化的道具
    /// </summary>
    public long RemoveTarget;

    /// <summary>
    /// 面板优先级模式 由高到低排序，优先处理层级较低的显示
    /// </summary>
    public ItemPanelMode panelMode;

    /// <summary>
    /// 强化的装备等级条件
    /// </summary>
    public int LevelCondition;

    /// <summary>
    /// 强化的装备角色条件
    /// </summary>
    public int RoleCondition;

    /// <summary>
    /// 强化所需强化卷轴的强化加成金币
    /// </summary>
    public int StrengthenAttrGold;

    /// <summary>
    /// 选择的道具ID
    /// </summary>
    public int ClickItemID;

    /// <summary>
    /// Type of the item whose ID is in ClickItemID.
    /// </summary>
    public ItemType ClickItemType;

    /// <summary>
    /// The sort order to apply, taken per panel mode from ItemModule.
    /// </summary>
    public ItemModule.ItemSortType sortType;
}
