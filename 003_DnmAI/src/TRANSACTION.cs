/// <summary>
/// Row describing one exchange. It gives a group, open type and stage name id, then up to three
/// requirements as type, id and number. It ends with the exchange's type, id, number, maximum
/// count, and start and end values.
/// </summary>
public class TRANSACTION : Galnevia.Common.ConstDataRow<TRANSACTION>
{
    public int n_ID = 0 ;
    public int n_GROUP = 0 ;//交易
    public int n_OPENTYPE = 0 ;//基础；关键
    public int n_STAGENAME = 0 ;
    public int n_NEEDTYPE1 = 0 ;
    public int n_NEED1 = 0 ;
    public int n_NEEDNUMBER1 = 0 ;
    public int n_NEEDTYPE2 = 0 ;
    public int n_NEED2 = 0 ;
    public int n_NEEDNUMBER2 = 0 ;
    public int n_NEEDTYPE3 = 0 ;
    public int n_NEED3 = 0 ;
    public int n_NEEDNUMBER3 = 0 ;
    public int n_EXCHANGETYPE = 0 ;
    public int n_EXCHANGE = 0 ;
    public int n_EXCHANGENUMBER = 0 ;
    public int n_EXCHANGEMAX = 0 ;
    public int n_EXCHANGESTART = 0 ;
    public int n_EXCHANGEEND = 0 ;
}
