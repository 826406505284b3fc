public class SUDDEN : Galnevia.Common.ConstDataRow<SUDDEN>
{
    public int n_ID = 0 ;//各个全局独立单例
    public int n_TYPE = 0 ;//突发类型
    public int n_START_VALUE = 0 ;//突发事件开始值
    public int n_VALUE_1 = 0 ;//"无
    public int n_VALUE_2 = 0 ;//"无
    public int n_VALUE_3 = 0 ;//"无
}
