/*
 * Draws one gacha result entry through a child RewardIcon, which is found once in Awake. Redraw
 * loads the icon from GachaResultData with its type and amount, and unloads it for any other data;
 * without an icon, redraw does nothing.
 */
using UnityEngine;

public class GachaResultListItemRenderer : AbstractItemRenderer
{
    #region Vars
    public RewardIcon RewardIcon { get; protected set; }
    public GachaResultData ItemData { get; protected set; }
    #endregion

    #region Awake Redraw
    protected override void Awake()
    {
        base.Awake();

        RewardIcon = GetComponentInChildren<RewardIcon>();
    }

    protected override void Redraw()
    {
        if (RewardIcon == null)
            return;

        ItemData = data as GachaResultData;
        if (ItemData != null)
            RewardIcon.Load(ItemData.ItemType, ItemData, ItemData.Amount);
        else
            RewardIcon.Unload();
    }
    #endregion

    #region Item Data
    /// <summary>
    /// Plain data holder passed to RewardIcon.Load as both the source and, through ItemType and
    /// Amount, the arguments.
    /// </summary>
    public class GachaResultData
    {
        public REWARD_ICON_TYPE ItemType { get; set; }
        public long ItemUniqueID { get; set; }
        public int ItemID { get; set; }
        public int Amount { get; set; }
        public int ItemTextureID { get; set; }
    }
    #endregion
}
