/*
 * Copies the source TransactionItem list into a new list in the same order; a null source gives an
 * empty list.
 */
using System.Collections.Generic;

public class TransactionSelector : SelectorBase<TransactionItem, SelectorOption>
{
	protected override List<TransactionItem> UpdateListView(List<TransactionItem> source)
	{
		List<TransactionItem> target = new List<TransactionItem>();

		if (source != null)
		{
			foreach (TransactionItem cacheData in source)
			{                
				target.Add(cacheData);
            }
        }

		return target;
	}
}
