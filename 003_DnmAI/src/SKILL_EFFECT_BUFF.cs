/// <summary>
/// Row listing five buff slots. Each slot pairs a buff id with a float value, an integer value and
/// a float added value. All fields are public and default to zero, and the existing comments mark
/// each buff id as possibly none.
/// </summary>
public class SKILL_EFFECT_BUFF : Galnevia.Common.ConstDataRow<SKILL_EFFECT_BUFF>
{
    public int n_ID = 0 ;
    public int n_EFFECT_BUFF1 = 0 ;//BUFF1 :无
    public float f_VALUE_1 = 0.0f ;
    public int n_VALUE_1 = 0 ;
    public float f_ADDVALUE_1 = 0.0f ;
    public int n_EFFECT_BUFF2 = 0 ;//BUFF2 :无
    public float f_VALUE_2 = 0.0f ;
    public int n_VALUE_2 = 0 ;
    public float f_ADDVALUE_2 = 0.0f ;
    public int n_EFFECT_BUFF3 = 0 ;//BUFF3 :无
    public float f_VALUE_3 = 0.0f ;
    public int n_VALUE_3 = 0 ;
    public float f_ADDVALUE_3 = 0.0f ;
    public int n_EFFECT_BUFF4 = 0 ;//BUFF4 :无
    public float f_VALUE_4 = 0.0f ;
    public int n_VALUE_4 = 0 ;
    public float f_ADDVALUE_4 = 0.0f ;
    public int n_EFFECT_BUFF5 = 0 ;//BUFF5 :无
    public float f_VALUE_5 = 0.0f ;
    public int n_VALUE_5 = 0 ;
    public float f_ADDVALUE_5 = 0.0f ;
}
