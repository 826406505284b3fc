/*
 * Loads an icon texture into the required UITexture from arguments whose meaning depends on Type.
 * UpdateValue turns them into an icon name through ConstDataUtil, maps that name through
 * AssetHelper.GetIconPath and loads it. OnAssetChange then forces the texture to width by height.
 * Enabling and disabling only toggle the texture's visibility, while Clean also unloads it.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class DNMIcon : UITextureLoader
{
    public enum IconType
    {
        CARD,
        ITEM,
        SKILL,
        Facility,
        Talent,
        ActiveSkill,
        MOB,
        Enhance,
        ActivityQuestActivity,
    }    

	public IconType Type;
    public int width = 64;
    public int height = 64;

    public Color IconColor
    {
        get
        {
            return Target.color;
        }
        set
        {
            Target.color = value;
        }
    }

    public void Clean()
    {
        // Unloads the current texture and hides the UITexture; the next OnEnable shows it again.
        UnloadAndStop();
        Target.enabled = false;
    }

    void Start()
    {
    }

    void OnEnable()
    {
        Target.enabled = true;
    }

    void OnDisable()
    {
        Target.enabled = false;
    }

    protected override void Awake()
    {
        base.Awake();
        loadingPrefab = Resources.Load<GameObject>("LoadingMark");
    }

    public void UpdateValue(params object[] values)
    {       
        // Null or empty input returns before Load, so the previously loaded texture stays.
        if (values == null || values.Length == 0)
        {
            return;
        }
                
        string path = null;

        switch(Type)
        {
			case IconType.CARD:
                // Two values are taken as card ID and icon texture ID, a CardItem supplies both,
                // and a lone ID passes -1 as the second. Convert.ToInt32 accepts numeric strings
                // such as "1024", and converts null to 0.
                if (values.Length == 2)
                    path = ConstDataUtil.GetCardIcon(System.Convert.ToInt32(values[0]), System.Convert.ToInt32(values[1]));
                else if (values[0] is CardItem) 
                {
                    CardItem card = (CardItem)values[0];
                    path = ConstDataUtil.GetCardIcon(card.CardID, card.IconTextureID);
                }
                else
                    path = ConstDataUtil.GetCardIcon(System.Convert.ToInt32(values[0]), -1);
				break;
            case IconType.ITEM:
				path = ConstDataUtil.GetItemIcon(System.Convert.ToInt32(values[0]));
                break;
            case IconType.SKILL:
				path = ConstDataUtil.GetSkillIcon(System.Convert.ToInt32(values[0]));
                break;
            case IconType.Facility:
                path = ConstDataUtil.GetFacilityIcon(System.Convert.ToInt32(values[0]));
                break;
            case IconType.Talent:
                path = ConstDataUtil.GetTalentIcon(System.Convert.ToInt32(values[0]));
                break;
            case IconType.ActiveSkill:
                // The value itself is the icon name; a null value leaves path null, and it is
                // still passed to GetIconPath.
                if (values[0] != null)
                    path = values[0].ToString();
                break;
			case IconType.MOB:
                // Same pattern as CARD without the CardItem form: a second value, or -1.
                if (values.Length == 2)
                    path = ConstDataUtil.GetMobIcon(System.Convert.ToInt32(values[0]), System.Convert.ToInt32(values[1]));
				else
                    path = ConstDataUtil.GetMobIcon(System.Convert.ToInt32(values[0]), -1);
                break;
            case IconType.Enhance:
                // Reads two values, both converted to int.
                if (values[0] != null)
                    path = ConstDataUtil.GetStrengthenAttrIcon(System.Convert.ToInt32(values[0]), System.Convert.ToInt32(values[1]));
                break;
            case IconType.ActivityQuestActivity:
                if (values[0] != null)
                    path = ConstDataUtil.GetActivityQuestActivityIconName(System.Convert.ToInt32(values[0]));
                break;
            default:
                if (values[0] != null)
                    path = values[0].ToString();
                break;
        }

        Load(AssetHelper.GetIconPath(path));
    }
    
    /// <summary>
    /// 当纹理图片载入成功后调用
    /// </summary>
    protected override void OnAssetChange(Texture2D texture)
    {
        base.OnAssetChange(texture);

        // Applied after the base handler, so the configured size wins over the texture's own
        // dimensions.
        Target.width = width;
        Target.height = height;
    }

    void OnDrawGizmos()
    {
        // Editor-only preview that draws a translucent blue box of the icon size in the object's
        // local space.
        if (Application.isPlaying)
            return;

        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = new Color(0, 0, 1, 0.5f);
        Gizmos.DrawCube(Vector3.zero, new Vector3(width, height));
    }

}
