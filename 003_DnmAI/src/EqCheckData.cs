/*
 * Carries the sort type, slot type and both compared items.
 */
using DivinaMProtocol;


public class EqCheckData
{
    public int m_nItemSortType;
    public ItemType m_eItemType;
    public BackpackItem m_ItemFrom;
    public BackpackItem m_ItemTo;
}
