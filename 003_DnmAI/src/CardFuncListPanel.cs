/*
 * Builds the card home menu. CreateList turns each CardFuncID value into a button whose command id
 * is the enum's integer and whose label comes from a UI text table. OnButtonClick maps the pressed
 * id to the page to open next. Most entries open the card list page with a differently configured
 * CardPanelOption, while party, gallery and the leader-skill page get their own pages. Showing the
 * panel also resets the stored scroll position of the card list.
 */
using System.Collections.Generic;

//卡片主页，包含所有与卡有关的功能
public class CardFuncListPanel : FuncListPanel<CardFuncListPanel.CardFuncID>
{
    /// <summary>
    /// The integer value of each member indexes strIDs in CreateList and is sent back as the
    /// command id, so reordering or inserting members needs the same change in strIDs.
    /// </summary>
    public enum CardFuncID { FUSION, ENVOLE, LISTVIEW, PARTY, GALLERY,  AGENT, WORLDTREE , SELL }

    public override string Title
    {
        get { return ConstDataUtil.GetUIText(583); }
    }

    protected override void OnShow(object info)
    {
        base.OnShow(info);

        // Stores 0 as the previous scroll position of the card list page before any of the buttons
        // can open it.
        Singleton<UIManager>.Instance.SetPreviousScrollBarPosition(UIName.CardList, 0);
    }

    public override List<ButtonListParam> CreateList()
    {
        List<ButtonListParam> result = new List<ButtonListParam>();

        // Entries follow CardFuncID order: FUSION (value 0) takes 584, WORLDTREE (value 6) takes
        // 588 and SELL (value 7) takes 50. There are eight ids for eight members, so an added
        // member without an added id would throw on the index.
        int[] strIDs = new int[]{ //这边有几个按钮显示文字
            584 /*强化*/, 585/*进化*/, 586,
            587, 589, 656, 588, 50
        };

        foreach (CardFuncID type in System.Enum.GetValues(typeof(CardFuncID)))
        {
            // WORLDTREE is left out when the TEAM_LEADER_MOVE variable is 0; any other value keeps
            // the button.
            if (type == CardFuncID.WORLDTREE && ConstDataUtil.GetIVariable("TEAM_LEADER_MOVE") == 0)
                continue;

            result.Add(new ButtonListParam { iCommandID = (int)type, buttonText = ConstDataUtil.GetUIText(strIDs[(int)type]) });
        }

        return result;
    }

    public override void OnButtonClick(CardFuncID type)
    {
        switch (type)
        {
            case CardFuncID.FUSION:
                Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, new CardPanelOption{  Type = CardListType.Fusion});
                break;
            case CardFuncID.ENVOLE:
                Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, new CardPanelOption { Type = CardListType.Evolve});
                break;
            case CardFuncID.LISTVIEW:
                Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, new CardPanelOption { ShowLockIcon =true});
                break;
            case CardFuncID.PARTY:
                Singleton<UIManager>.Instance.OpenNextPage(UIName.Party, null);
                break;
            case CardFuncID.WORLDTREE:
                Singleton<UIManager>.Instance.OpenNextPage(UIName.ChangeLeaderSkill, null);
                break;
            case CardFuncID.GALLERY:
                // The gallery page receives a plain true as its argument instead of an option
                // object.
                Singleton<UIManager>.Instance.OpenNextPage(UIName.Gallery, true);
                break;
            case CardFuncID.AGENT:
                Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, new CardPanelOption{ 
                    Type = CardListType.Agent, MaxSelectedNum = 1, isShowAgent = true});
                break;
            case CardFuncID.SELL:
                Singleton<UIManager>.Instance.OpenNextPage(UIName.CardList, new CardPanelOption { Type = CardListType.Sell });
                break;
            default:
                break;
        }
    }

    protected override void OnReset()
    {
    }
}
