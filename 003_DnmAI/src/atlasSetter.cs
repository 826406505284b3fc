/*
 * Points each listed UIAtlas at a locally stored atlas while this object lives. Awake loads an
 * asset by the atlas's name through AssetManager and sets it as the replacement. OnDestroy unloads
 * those assets and clears the replacements.
 */
using UnityEngine;

/// <summary>
/// altasSetter會將每個UIAtlas.replacement指向本機中的UIAtlas.
/// 本機中的UIAtlas是下載後取得並且透過script掛載.
/// 
/// 本監本使用方式:
/// 使用UIAtlas的NGUI物件中掛載此腳本,參入UIAtlas，在場景中使用本機內沒有的UIAtlas. 
/// </summary>
public class AtlasSetter : MonoBehaviour {

    public UIAtlas[] atlasList;

    private void Awake()
    {
        if (atlasList != null)
        {
            for (int i = 0; i < atlasList.Length; i++)
            {
                UIAtlas atlas = atlasList[i];
                //UIAtlas是空的 或是 有他伴隨 都不做索引
                if (atlas == null || atlas.replacement != null)
                {
                    continue;
                }
                // If no asset is found, or the asset has no UIAtlas, replacement stays null.
                GameObject obj = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetAtlasPath(atlas.name), true, false);
                if (obj != null)
                {
                    UIAtlas targetAtlas = obj.GetComponent<UIAtlas>();
                    //找到atlas.name對應的商品，設為replacement
                    atlas.replacement = targetAtlas;
                }                
            }
        }
    }

    private void OnDestroy()
    {
        // While AssetManager is unavailable, nothing is unloaded and replacements are kept.
        if(!AssetManager.IsAvaiable)
        {
            return;
        }
        //sync AssetManager
        if (atlasList != null)
        {
            for (int i = 0; i < atlasList.Length; i++)
            {
                UIAtlas atlas = atlasList[i];
                if (atlas == null)
                {
                    continue;
                }
                Singleton<AssetManager>.Instance.UnloadAsset(AssetHelper.GetAtlasPath(atlas.name), true);
                atlas.replacement = null;
            }
        }
    }
}
