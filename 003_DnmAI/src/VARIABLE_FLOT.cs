/// <summary>
/// Row pairing an id and a variable name with a float value.
/// </summary>
public class VARIABLE_FLOT : Galnevia.Common.ConstDataRow<VARIABLE_FLOT>
{
    public int n_ID = 0 ;
    public string s_NAME_VARIABLE ;
    public float f_VALUE_VARIABLE = 0.0f ;
}
