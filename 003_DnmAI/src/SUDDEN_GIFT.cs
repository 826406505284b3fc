/// <summary>
/// Row of ten gift slots, each a gift id paired with a chance value, all defaulting to zero. The
/// first gift's comment lists role-based rewards such as persona ids, currency, charm resistance,
/// hit bonus and critical immunity. The first chance is noted as 100%.
/// </summary>
public class SUDDEN_GIFT : Galnevia.Common.ConstDataRow<SUDDEN_GIFT>
{
    public int n_ID = 0 ;
    public int n_GIFT_1 = 0 ;//主人（女性）：一定概率获得异性人格id，A子：角色异性人格，B子：非角色异性人格 奴隶（男性）：一定概率获得货币（资金或者研究点）C子：资金因素 D子：研究点因素 娼妇（女性）：一定概率获得魅惑抗性，E子：魅惑抗性 妻子（女性）：常时增加攻击命中：F子：攻击方命中 娼妇（女性）：一定概率获得异性人格id，A子：角色异性人格，B子：非角色异性人格 主人（女性）：一定概率获得道德感相关性格指挥值，G子：指挥值 奴隶（男性）：一定概率获得货币（高额外货币、特制货币）（确定 ）C子：资金因素 D子：研究点因素 娼妇（女性）：一定概率获得魅惑抗性（高额外）（确定），E子：魅惑抗性 妻子（女性）：一定概率暴击免疫（仅队长），H子：一定概率
    public int n_CHANCE_1 = 0 ;//100%
    public int n_GIFT_2 = 0 ;
    public int n_CHANCE_2 = 0 ;
    public int n_GIFT_3 = 0 ;
    public int n_CHANCE_3 = 0 ;
    public int n_GIFT_4 = 0 ;
    public int n_CHANCE_4 = 0 ;
    public int n_GIFT_5 = 0 ;
    public int n_CHANCE_5 = 0 ;
    public int n_GIFT_6 = 0 ;
    public int n_CHANCE_6 = 0 ;
    public int n_GIFT_7 = 0 ;
    public int n_CHANCE_7 = 0 ;
    public int n_GIFT_8 = 0 ;
    public int n_CHANCE_8 = 0 ;
    public int n_GIFT_9 = 0 ;
    public int n_CHANCE_9 = 0 ;
    public int n_GIFT_10 = 0 ;
    public int n_CHANCE_10 = 0 ;
}
