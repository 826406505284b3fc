/// <summary>
/// Row within a group and level group giving an item event, X and Y values and a chance, plus TC,
/// JP and CN version strings.
/// </summary>
public class TREASURE : Galnevia.Common.ConstDataRow<TREASURE>
{
    public int n_ID = 0 ;
    public int n_GROUP = 0 ;
    public int n_LEVEL_GROUP = 0 ;
    public int n_ITEMS_EVENT = 0 ;//蛋黄的行动结果
    public int n_ITEMS_VALUE_X = 0 ;//蛋黄收益X
    public int n_ITEMS_VALUE_Y = 0 ;//数值合成蛋黄Y
    public int n_CHANCE = 0 ;//发生几率
    public string s_TC_VER ;//TC版本号
    public string s_JP_VER ;//JP版本号
    public string s_CN_VER ;//CN版本号
}
