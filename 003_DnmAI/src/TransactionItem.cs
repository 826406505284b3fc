/*
 * Wraps one exchange table row with an exchange type read from a protected field that this class
 * leaves at its default.
 */
using UnityEngine;
using DivinaMProtocol;

/// <summary>
/// 交換所item
/// </summary>
public class TransactionItem
{

    public TRANSACTION dataRef;
    protected ExchangeType transactionExchangeType;

    public TransactionItem(TRANSACTION data)
    {
        dataRef = data;
    }

    public DivinaMProtocol.ExchangeType TransactionExchangeType
    {
        get
        {
            return transactionExchangeType;
        }
    }
}
