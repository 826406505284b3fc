/*
 * Renders one entry of a scene list: the scene's name from the SCENEARIO_NAME table, its element
 * icon, a new mark and, for unavailable scenes, a fading lock overlay. A click on an available
 * entry makes it the list's selection and asks the owning UISceneList to update. Show and Hide
 * toggle a dark mask over the entry.
 */
using UnityEngine;
using System;

public class AreaSceneItemRenderer : AbstractItemRenderer
{
    public GameObject NewMark;
    public UILabel NameField;
    public UIButton Button;
    public GameObject Arrow;
    public ElementIcon emelentIcon;

    public UISprite darkMaskSprite;
    public UIWidget lockWidget;
    /// <summary>
    /// Set only through Data; it is null when the assigned value is not a SceneItem, and Redraw
    /// treats that as an empty slot.
    /// </summary>
    SceneItem item;
    public override object Data
    {
        set
        {
            item = value as SceneItem;
            base.Data = item;
        }
    }

    protected override void Initialize()
    {
        base.Initialize();
        if (Arrow != null)
        {
            NGUITools.SetActive(Arrow, false);
        }
    }

    void OnClick()
    {
        // Unavailable scenes ignore clicks before the selection changes; Redraw also disables
        // their collider.
        if (item != null && !item.IsAvaiable)
        {
            return;
        }
        listView.SelectedItem = data;

        UISceneList sceneList = (UISceneList)listView;
        if (sceneList != null) { sceneList.UpdateSceneList(); }
    }

    /// <summary>
    /// Show and Hide both fade the name label to full alpha over 0.2 seconds; they differ only in
    /// the dark mask.
    /// </summary>
    public void Show()
    {
        TweenAlpha.Begin(NameField.gameObject, 0.2f, 1f);
        darkMaskSprite.gameObject.SetActive(false);
    }

    public void Hide()
    {
        TweenAlpha.Begin(NameField.gameObject, 0.2f, 1f);
        darkMaskSprite.gameObject.SetActive(true);
    }

    protected override void Redraw()
    {
        UISceneList sceneList = (UISceneList)listView;
        // The selected entry's button is disabled unless the list reports IsOpened; unselected
        // entries stay enabled.
        Button.isEnabled = sceneList.IsOpened || !selected;

        if (item != null)
        {
            NewMark.SetActive(item.IsNew);
            
            if(!item.IsAvaiable){
                lockWidget.cachedGameObject.SetActive(true);
                // Setting from to 0 and sampling at time 0 puts the lock at zero alpha at once, so
                // it fades up to 1 over 0.3 seconds instead of starting fully visible.
                TweenAlpha ta = TweenAlpha.Begin(lockWidget.cachedGameObject, 0.3f, 1f);
                ta.from = 0;
                ta.Sample(0, false); 
            }else{
                lockWidget.cachedGameObject.SetActive(false);
            }
            
            Galnevia.Common.DataRow assetRow = ConstDataUtil.DataReader.GetRow("SCENEARIO_NAME", item.LocationID);
            NameField.text = assetRow.Field<string>("s_NAME");

            emelentIcon.Type = item.SsceneElementType;

            // Button and collider follow availability, so a locked scene takes no input.
            Button.enabled = item.IsAvaiable;
            Collider collider = GetComponent<Collider>();
            collider.enabled = item.IsAvaiable;
        }
        else
        {
            // An empty slot gets no icon type, no marks and no input.
            emelentIcon.Type = 0;
            NewMark.SetActive(false);
            lockWidget.cachedGameObject.SetActive(false);
            Button.enabled = false;
            Collider collider = GetComponent<Collider>();
            collider.enabled = false;
        }
    }
}
