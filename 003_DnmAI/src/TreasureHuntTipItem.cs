/*
 * Holds one tip row copied from a TREASURE row: its reward type cast to ExchangeType, plus two
 * values.
 */
using UnityEngine;
using DivinaMProtocol;

public class TreasureHuntTipItem
{
    public ExchangeType type;
    public int iValueX;
    public int iValueY;

    public TreasureHuntTipItem() { }
    public TreasureHuntTipItem(TREASURE t)
    {
        type = (ExchangeType)t.n_ITEMS_EVENT;
        iValueX = t.n_ITEMS_VALUE_X;
        iValueY = t.n_ITEMS_VALUE_Y;
    }
}
