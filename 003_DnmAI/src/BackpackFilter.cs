/// <summary>
/// Filters items by DivinaMProtocol.ItemType, passing its name and type list unchanged to
/// ItemFilter.
/// </summary>
public class BackpackFilter : ItemFilter<DivinaMProtocol.ItemType>{

	public BackpackFilter(string name, DivinaMProtocol.ItemType[] typeList): base(name, typeList){
	}

}
