/// <summary>
/// Row with two direct-effect slots. Each slot holds an effect kind, a float X value, an integer Y
/// value, a float extra bonus, and integer against and extend fields. Every field defaults to zero.
/// </summary>
public class SKILL_EFFECT_DIRECT : Galnevia.Common.ConstDataRow<SKILL_EFFECT_DIRECT>
{
    public int n_ID = 0 ;
    public int n_EFFECT_DIRECT_1 = 0 ;//1：HP;2：ATK;3：DEF4：HP;5：HP
    public float f_EFFECT_VALUE_X_1 = 0.0f ;//（HP/100）（HP/100）（HP/100）（HP/1）
    public int n_EFFECT_VALUE_Y_1 = 0 ;//6：真命中率
    public float f_EXTRA_BONUS_X_1 = 0.0f ;
    public int n_AGAINST_1 = 0 ;//无无有无无
    public int n_EXTEND_1 = 0 ;//无圆锥菱形无无无
    public int n_EFFECT_DIRECT_2 = 0 ;//1：HP;2：ATK;3：DEF4：HP;5：HP
    public float f_EFFECT_VALUE_X_2 = 0.0f ;//（HP/100）（ATK/100）（DEF/100）（HP/1）
    public int n_EFFECT_VALUE_Y_2 = 0 ;//无无无无6：魔法命中率
    public float f_EXTRA_BONUS_X_2 = 0.0f ;//无
    public int n_AGAINST_2 = 0 ;//无无无无无
    public int n_EXTEND_2 = 0 ;//无无无无无
}
