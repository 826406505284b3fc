/// <summary>
/// Row tying a group id to single and total counts, a drop id, a reward type with two values, and a
/// mail id.
/// </summary>
public class SURVIVE_GIFT : Galnevia.Common.ConstDataRow<SURVIVE_GIFT>
{
    public int n_ID = 0 ;
    public int n_GROUP_ID = 0 ;
    public int n_SINGLE_NUMBER = 0 ;
    public int n_SINGLE_DROP_ID = 0 ;
    public int n_TOTAL_NUMBER = 0 ;
    public int n_ITEM_TYPE = 0 ;//1. 奖励类型
    public int n_VALUE1 = 0 ;//1. 奖励类型
    public int n_VALUE2 = 0 ;//1. 奖励类型
    public int n_MAIL_ID = 0 ;
}
