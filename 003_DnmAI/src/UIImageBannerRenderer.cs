using UnityEngine;
using DivinaMProtocol.Common;

/// <summary>
/// 圖片橫幅呈現器
/// 
/// 由於NGUI的圖片型態Sprite可分解成2D物件來顯示，但提取材質時反應的
/// 是導入的整個圖集，無法直接顯示切割後的圖片，所以使用Script裡的
/// primitive類別來貫覆圖集造成的影響。
/// 
/// 不同於Sprite型態，使用此類別來讀取圖片時會比較占用記憶體。
/// </summary>
public class UIImageBannerRenderer : MonoBehaviour
{
	/// <summary>
	/// 橫幅圖片資訊
	/// </summary>
	public BannerInfo bannerInfo;
}
