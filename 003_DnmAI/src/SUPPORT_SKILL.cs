public class SUPPORT_SKILL : Galnevia.Common.ConstDataRow<SUPPORT_SKILL>
{
    public int n_ID = 0 ;
    public int n_SUPPORT_SKILL = 0 ;//复数一致，增加总和区分
    public int n_LIMIT_TYPE1 = 0 ;//选外 大于小于 男性女性（条件：：选外、>、<、= )（条件：男性、女性，选外为无条件，也即无 TYPE2 和 TYPE3 两个判定 条件）
    public int n_LIMIT_VALUE1 = 0 ;//无（n*100：数值大小 无：数值类型（选外：无）
    public int n_LIMIT_TYPE2 = 0 ;//选外 无
    public int n_LIMIT_VALUE2 = 0 ;//无无无
    public int n_LIMIT_TYPE3 = 0 ;//选外 无
    public int n_LIMIT_VALUE3 = 0 ;//无无
}
