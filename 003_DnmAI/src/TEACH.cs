/// <summary>
/// Tutorial step with up to five requirement slots, each a type and two values.
/// </summary>
public class TEACH : Galnevia.Common.ConstDataRow<TEACH>
{
    public int n_ID = 0 ;
    public int n_CONDITION_TYPE = 0 ;//0：无着한 1：王城              1.王城    0 不可点击 2：調査    0 不可点击 3：交易        1.开催中 4：王家討伐　　0 不可点击  5：征服　 　0 不可点击
    public int n_VALUE_1 = 0 ;//无无无无无
    public string s_TEACHBOARD ;
    public int n_NEED_TYPE1 = 0 ;//2.卷轴 3.行动值 4.信用 5.工作数
    public int n_VALUE1_1 = 0 ;
    public int n_VALUE1_2 = 0 ;
    public int n_NEED_TYPE2 = 0 ;
    public int n_VALUE2_1 = 0 ;
    public int n_VALUE2_2 = 0 ;
    public int n_NEED_TYPE3 = 0 ;
    public int n_VALUE3_1 = 0 ;
    public int n_VALUE3_2 = 0 ;
    public int n_NEED_TYPE4 = 0 ;
    public int n_VALUE4_1 = 0 ;
    public int n_VALUE4_2 = 0 ;
    public int n_NEED_TYPE5 = 0 ;
    public int n_VALUE5_1 = 0 ;
    public int n_VALUE5_2 = 0 ;
    /// <summary>
    /// 1 keeps the tip always following.
    /// </summary>
    public int n_FLAG = 0 ;//0：tips 是否一直跟随   1： 一直跟随
}
