/*
 * Constant-data row of seven int fields: n_ID, a guild level, and five further guild values.
 */
using Galnevia.Common;

public class GUILD : ConstDataRow<GUILD>
{
    public int n_ID;
    public int n_LEVEL_GUILD;
    public int n_GUILD_EXP;
    public int n_GUILD_ROOM;
    public int n_GUILD_MEMBER;
    public int n_GUILD_GIFT;
    public int n_GUILD_GIFTMIN;

    public GUILD()
    {
    }
}
