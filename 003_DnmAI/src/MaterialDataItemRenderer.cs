/*
 * Renders one required material for a facility upgrade: its icon, name, owned/needed count, and
 * whether enough usable copies exist. FacilityUpgradeController reads IsAvaiable from each
 * renderer to decide whether the upgrade button is enabled.
 */
using UnityEngine;


/// <summary>
/// 所需材料資料列表
/// </summary>
public class MaterialDataItemRenderer : AbstractItemRenderer
{
    public  DNMIcon itemIcon;
    public  UILabel nameField;
    public  UILabel numField;
    public  UILabel lockField;
    public  GameObject infoView;
    public  GameObject balckMark;
    public  Color normalColor = new Color(0.5f, 0.5f, 0.5f);
    public  Color disableColor = new Color(0.25f, 0.25f, 0.25f);
    
    private bool isAvaiable;
    public bool IsAvaiable
    {
        // Empty slots count as available, so they never block an upgrade.
        get { return data == null || isAvaiable; }
    }

    protected override void Initialize()
    {
        base.Initialize();
        Invalidate(false);
    }

    protected override void Redraw()
    {
        MaterialData materialData = data as MaterialData;
        if (materialData != null && materialData.itemID > 0)
        {
            NGUITools.SetActive(infoView, true);

            itemIcon.UpdateValue(materialData.itemID);
            nameField.text = ConstDataUtil.GetItemName(materialData.itemID);
            
            int own = 0;
            int fuse = 0;
            // own is the total held, and fuse is the part the availability check subtracts from
            // it.
            ModuleBase<ItemModule>.Instance.GetItemOwnNum(materialData.itemID, out own, out fuse);
            
            numField.text = own + "/" + materialData.needNum;
            // For example, own 5, fuse 2 and need 4 show "5/4" in white. But 5 - 2 = 3 is less
            // than 4, so the material is unavailable: the black mark shows, the icon dims and
            // lockField appears.
            isAvaiable = (own - fuse >= materialData.needNum);
            numField.color = own >= materialData.needNum ? Color.white : Color.red;

            NGUITools.SetActive(balckMark, !isAvaiable);
            this.itemIcon.Target.color = this.isAvaiable ? this.normalColor : this.disableColor;

            if (this.lockField != null)
            {
                if (!isAvaiable && own >= materialData.needNum)
                {
                    NGUITools.SetActive(this.lockField.gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(this.lockField.gameObject, false);
                }
            }
        }
        else
        {
            // Null data or an item id of 0 or less counts as met and hides the info view.
            isAvaiable = true;
            NGUITools.SetActive(infoView, false);
        }
    }
}
