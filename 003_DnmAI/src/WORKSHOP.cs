/// <summary>
/// Row for one workshop entry. It holds the required development type and level and a success rate.
/// It then lists up to four item ids each with a chance, and a coin cost. Up to five engraving
/// factors follow, each with a scroll amount, then display type and value. All fields default to
/// zero.
/// </summary>
public class WORKSHOP : Galnevia.Common.ConstDataRow<WORKSHOP>
{
    public int n_ID = 0 ;
    public int n_DEVTYPE_NEED = 0 ;
    public int n_DEVLV_NEED = 0 ;//10级开放，100级开放另一条线
    public int n_SUCCESS = 0 ;//成功率
    public int n_ITEMID_1 = 0 ;//译：道具1
    public int n_CHANCE_1 = 0 ;
    public int n_ITEMID_2 = 0 ;
    public int n_CHANCE_2 = 0 ;
    public int n_ITEMID_3 = 0 ;
    public int n_CHANCE_3 = 0 ;
    public int n_ITEMID_4 = 0 ;
    public int n_CHANCE_4 = 0 ;
    public int n_COSTCOIN = 0 ;//消耗金钱
    public int n_FACTOR_1 = 0 ;//刻印1
    public int n_AMOUNT_1 = 0 ;//译：卷数
    public int n_FACTOR_2 = 0 ;//刻印2
    public int n_AMOUNT_2 = 0 ;//译：卷数2
    public int n_FACTOR_3 = 0 ;//刻印3
    public int n_AMOUNT_3 = 0 ;//译：卷数3
    public int n_FACTOR_4 = 0 ;//刻印4
    public int n_AMOUNT_4 = 0 ;//译：卷数4
    public int n_FACTOR_5 = 0 ;//刻印5
    public int n_AMOUNT_5 = 0 ;//译：卷数5
    public int n_DISPLAY_TYPE = 0 ;//译：显示种类
    public int n_DISPLAY_VALUE = 0 ;//译：显示数值
}
