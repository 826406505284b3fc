/// <summary>
/// Row pairing an id and a variable name with an integer value.
/// </summary>
public class VARIABLE_INTEGER : Galnevia.Common.ConstDataRow<VARIABLE_INTEGER>
{
    public int n_ID = 0 ;
    public string s_NAME_VARIABLE ;
    public int n_VALUE_VARIABLE = 0 ;
}
