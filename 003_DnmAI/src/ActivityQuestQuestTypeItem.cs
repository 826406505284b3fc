/*
 * Draws one quest-type tab from a list of ActivityQuestData, using the first entry's type to pick
 * its texture. The tab is brightened when that type is ActivityQuestModule's CurrentFocus, and a
 * notify mark shows when the module reports the type achievable. A click sends OnQuestTypeClick
 * upwards with the same list.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol.Common;

using DivinaMProtocol;
using DivinaMProtocol.ActivityQuest;
public class ActivityQuestQuestTypeItem : AbstractItemRenderer
{
    public BoxCollider Button;

    public UITextureLoader TextureLoader;
    
    public NotifyMark NotifyMarkCompoment;

    protected override void Initialize()
    {
        UIEventListener.Get(Button.gameObject).onClick += OnClick;
    }

    /// <summary>
    /// data must be a List&lt;ActivityQuestData&gt;, and an empty list draws nothing. Every choice
    /// below reads only element 0.
    /// </summary>
    protected override void Redraw()
    {
        if (data == null || !(data is List<ActivityQuestData>))
        {
            Debug.Log("ActivityQuestQuestTypeItem data is wrong.");
            return;
        }

        List<ActivityQuestData> uiData = data as List<ActivityQuestData>;
        if(uiData.Count == 0)
        {
            return;
        }

        // A type with no branch loads no texture, so the loader keeps whatever it last showed.
        if(uiData[0].ActivityType == ActivityQuestData.ActivityQuestType.ACHIEVEMENT)
        {
            TextureLoader.Load(AssetHelper.GetTexture("U_MAIN_052_01_03"));
        }
        else if(uiData[0].ActivityType == ActivityQuestData.ActivityQuestType.ONCE)
        {
            TextureLoader.Load(AssetHelper.GetTexture("U_MAIN_052_01_02"));
        }
        else if (uiData[0].ActivityType == ActivityQuestData.ActivityQuestType.DAILY)
        {
            TextureLoader.Load(AssetHelper.GetTexture("U_MAIN_052_01_04"));
        }
        else if (uiData[0].ActivityType == ActivityQuestData.ActivityQuestType.PROCESS)
        {
            TextureLoader.Load(AssetHelper.GetTexture("U_MAIN_052_01_01"));
        }
        else if (uiData[0].ActivityType == ActivityQuestData.ActivityQuestType.SALE_ACHIEVEMENT)
        {
            TextureLoader.Load(AssetHelper.GetTexture("U_MAIN_052_01_05"));
        }
        else if (uiData[0].ActivityType == ActivityQuestData.ActivityQuestType.PURCHASE)
        {
            TextureLoader.Load(AssetHelper.GetTexture("U_MAIN_052_01_06"));
        }

        // The focused tab gets colour 0.5 and the others 0.25, so the selected tab reads brighter.
        if(uiData[0].ActivityType == ModuleBase<ActivityQuestModule>.Instance.CurrentFocus)
        {
            UITexture uitexture =  TextureLoader.GetComponent<UITexture>();
            if(uitexture != null)
            {
                uitexture.color = new Color(0.5f , 0.5f , 0.5f , 1.0f);
            }
        }
        else
        {
            UITexture uitexture = TextureLoader.GetComponent<UITexture>();
            if (uitexture != null)
            {
                uitexture.color = new Color(0.25f , 0.25f , 0.25f , 1.0f);
            }
        }
        // The mark always shows a count of 1, not the number of claimable quests.
        if(ModuleBase<ActivityQuestModule>.Instance.IsActivityAchieveable(uiData[0].ActivityType))
        {
            ShowCount(1);
        }
        else
        {
            HideCount();
        }
    }
    
    private void HideCount()
    {
        NotifyMarkCompoment.Stop();
        NGUITools.SetActive(NotifyMarkCompoment.gameObject, false);
    }

    private void ShowCount(int count)
    {
        NGUITools.SetActive(NotifyMarkCompoment.gameObject, true);
        NotifyMarkCompoment.Show(count);
    }

    private void OnClick(GameObject gameObject)
    {
        // SendMessageUpwards calls OnQuestTypeClick on components of this object and its
        // ancestors, passing data as the argument.
        SendMessageUpwards("OnQuestTypeClick", data);
    }

}
