/// <summary>
/// Service shop row; n_SERVICE_TYPE selects what n_VALUE_1 and n_VALUE_2 mean.
/// </summary>
public class SERVICESHOP : Galnevia.Common.ConstDataRow<SERVICESHOP>
{
    public int n_ID = 0 ;
    public int n_SERVICE_TYPE = 0 ;//2.药品 3.日常经验药水 4.日常资金药水 5.活动药 6，行动力。7 研究员锻炼卡 17 强化卡
    public int n_VALUE_1 = 0 ;
    public int n_VALUE_2 = 0 ;
    public int n_SERVICE_HOUR = 0 ;
}
