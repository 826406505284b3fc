/*
 * Renders one gallery entry (an IIIUSTRATIONS row) in a selector list and passes a detail request
 * on when it is tapped. Redraw and OnInfoClick both ask GalleryModule for the entry's fragment
 * count by n_ID, and a count of -1 marks the entry as locked. For a locked entry, Redraw shows a
 * question mark and placeholder text instead of the card, and OnInfoClick ignores the tap. A tap
 * on an unlocked entry travels up the hierarchy by SendMessageUpwards to OnGalleryDetailInfoClick
 * on a parent.
 */
using UnityEngine;
using Galnevia.Common;

public class BranchItemRenderer : AbstractSelectorItemRenderer
{
    public UILabel cardName;
    public DNMIcon cardIcon;
    public UISprite spriteMagicField;
    public UISprite spriteIntensity;
    public UISprite spriteActiveSkill;
    public GameObject labelQuestionMark;
    public UISprite lockIcon;

    #region override and event call
    /// <summary>
    /// The listener sits on the item's own GameObject, so a tap anywhere on the item counts as an
    /// info click.
    /// </summary>
    protected override void Awake()
    {
        //details button
        UIEventListener.Get(gameObject).onClick += OnInfoClick;

        base.Awake();
    }

    ///info button
    public void OnInfoClick(GameObject go)
    {
        if (!(data is IIIUSTRATIONS)) {
            return;
        }

        IIIUSTRATIONS ui_data = data as IIIUSTRATIONS;
        if (ui_data == null) {
            return;
        }

        //get fragment num by gallery id 
        int fragmentNum = ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(ui_data.n_ID);

        if (fragmentNum == -1) {
            //if locked, can't show detail.
            return;
        }

        // BranchPanelController handles this message by opening the gallery detail page with this
        // row.
        SendMessageUpwards("OnGalleryDetailInfoClick", data);
        Debug.Log("Card Item click");
    }

    protected override void Redraw()
    {
        if (data is IIIUSTRATIONS) {
            IIIUSTRATIONS ui_data = data as IIIUSTRATIONS;
            if (ui_data == null) {
                return;
            }

            //get fragment num by gallery id 
            int fragmentNum = ModuleBase<GalleryModule>.Instance.GetFragmentByGalleryID(ui_data.n_ID);

            if (fragmentNum == -1) {
                NGUITools.SetActive(labelQuestionMark.gameObject, true);
                NGUITools.SetActive(cardIcon.gameObject, false);
                cardName.text = ConstDataUtil.GetUIText(981);//some text
            } else {
                NGUITools.SetActive(labelQuestionMark.gameObject, false);
                NGUITools.SetActive(cardIcon.gameObject, true);
                cardIcon.UpdateValue(ui_data.n_EXCHANGE_ID);
                cardName.text = ConstDataUtil.GetCardName(ui_data.n_EXCHANGE_ID);
            }

            // The card row is read for locked entries too, so the rank, class and field sprites
            // are updated even while the card icon is hidden.
            CARD_DATA dataCard = ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, ConstDataUtil.FullToHalf(ui_data.n_EXCHANGE_ID));
            if (dataCard != null) {
                //update intensityIcon
                spriteIntensity.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(dataCard.n_INTENSITY);

                //updade class icon
                spriteActiveSkill.spriteName = ConstDataUtil.GetClassIconName((DivinaMProtocol.RoleType)(byte)dataCard.n_ROLE_TYPE, dataCard.n_MAGICAREA);

                //update magic field sprite	
                for (int i = 0; i < 6; i++) {
                    //from 0 to 5
                    int temp = 1 << i;
                    // n_MAGICAREA is matched against the single bits 1, 2, 4 up to 32. For
                    // example, a value of 4 matches at i = 2 and picks sprite suffix 3. A value of
                    // 0, or one with several bits set, matches nothing and leaves the sprite from
                    // the previous draw.
                    if (dataCard.n_MAGICAREA == temp) {
                        string str_sprite = string.Format("U_MAIN_016_ICON_FRIEND_{0}", i + 1);
                        spriteMagicField.spriteName = str_sprite;
                        break;
                    }
                }
            }
        }
    }

    #endregion
}
