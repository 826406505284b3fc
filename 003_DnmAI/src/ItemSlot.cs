/// <summary>
/// Slot for a BackpackItem that reports the held item's UniqueID, or -1 when item is null.
/// </summary>
public class ItemSlot : Slot<BackpackItem>{
	public long UniqueID { get { return item != null? item.UniqueID : -1; } }
}
