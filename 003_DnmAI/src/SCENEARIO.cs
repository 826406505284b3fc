/*
 * Constant-data row of four ints and two strings, s_STAGE_ID and s_COMIC_NAME.
 */
using Galnevia.Common;

public class SCENEARIO : ConstDataRow<SCENEARIO>
{
    public int n_ID ;
   	public int n_ELEMENT_TYPE ;
   	public int n_TYPE ;
   	public string s_STAGE_ID ;
   	public string s_COMIC_NAME ;
    public int n_COMIC_TYPE ;
}
