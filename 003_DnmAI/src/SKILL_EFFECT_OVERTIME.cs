/// <summary>
/// Two effect-over-time slots; an interval of 0 means the slot does nothing.
/// </summary>
public class SKILL_EFFECT_OVERTIME : Galnevia.Common.ConstDataRow<SKILL_EFFECT_OVERTIME>
{
    public int n_ID = 0 ;
    public int n_INTERVAL_EOT_1 = 0 ;//MISS后结算,  0:无
    public int n_EFFECT_DIRECT_1 = 0 ;//1：HP,2：ATK,3：DEF
    public float f_EFFECT_VALUE_X_1 = 0.0f ;//（HP/100）,（HP/100）,（HP/100）
    public int n_EFFECT_VALUE_Y_1 = 0 ;//无
    public float f_EXTRA_BONUS_X_1 = 0.0f ;//按效果增加X值 0:为无
    public int n_INTERVAL_EOT_2 = 0 ;//MISS后结算, 0:无
    public int n_EFFECT_DIRECT_2 = 0 ;//1：HP,2：ATK,3：DEF
    public float f_EFFECT_VALUE_X_2 = 0.0f ;//（HP/100）,（HP/100）,（HP/100）
    public int n_EFFECT_VALUE_Y_2 = 0 ;//无
    public float f_EXTRA_BONUS_X_2 = 0.0f ;//按效果增加X值 0:为无
}
