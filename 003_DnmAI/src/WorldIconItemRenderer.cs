/// <summary>
/// Shows a world's map icon or unloads it when empty, disables its button while selected, and
/// selects its row when clicked.
/// </summary>
public class WorldIconItemRenderer : AbstractItemRenderer {
	public UITextureLoader TextureLoader;
	
	public UIButton IconButton;
	
	protected override void Redraw() {
		WorldItem item = data as WorldItem;
		
		if (item != null) {
			TextureLoader.Load(AssetHelper.GetMapIconPath(item.DataRef.s_MODEL_ID));
		}
		else {
			TextureLoader.UnloadAndStop();
		}
		
		IconButton.isEnabled = !selected;
	}
	
	private void OnClick() {
		listView.SelectedIndex = DataIndex;
	}
}
