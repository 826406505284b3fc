/*
 * Fills the scene-loading screen from two data tables. A random LOADING_TIP row gives the tip
 * text, and a random LOADING row names the foreground and background textures under
 * Resources/Localization. Integer Random.Range excludes its upper bound, so the index runs from 0
 * to Count - 1. If a table or texture is missing, the tip stays empty and the foreground stays
 * null, while the background falls back to DEFAULT_BACKGROUND.
 */
using System.Collections.Generic;
using Galnevia.Common;
using UnityEngine;

public class SceneLoadingController : UIView
{
    public UILabel tipField;
    public UITexture foreground;
    public UITexture background;
    private const string DEFAULT_BACKGROUND = "Texture/U_LOGIN_002_1_1136x768";

    protected override void OnShow(object info)
    {
        // Cleared first, so a missing table or a null row leaves no earlier tip behind.
        tipField.text = string.Empty;
        Galnevia.Common.DataTable tipTable = ConstDataReader.Instance.GetTable((int)ConstDataTables.LOADING_TIP);
        if (tipTable != null)
        {
            List<LOADING_TIP> tipList = tipTable.ListRows<LOADING_TIP>();
            int tipIndex = UnityEngine.Random.Range(0, tipList.Count);
            LOADING_TIP currentTipData = tipList[tipIndex];

            if (currentTipData != null)
            {
                tipField.text = currentTipData.s_TEXT;
            }
        }

        Galnevia.Common.DataTable imageTable = ConstDataReader.Instance.GetTable((int)ConstDataTables.LOADING);
        Texture2D imageForeground = null;
        Texture2D imageBackground = null;
        if (imageTable != null)
        {
            List<LOADING> imageList = imageTable.ListRows<LOADING>();
            int imageIndex = UnityEngine.Random.Range(0, imageList.Count);
            LOADING currentImageData = imageList[imageIndex];

            if (!string.IsNullOrEmpty(currentImageData.s_FOREGROUND))
            {
                imageForeground = Resources.Load<Texture2D>("Localization/" + currentImageData.s_FOREGROUND);
            }

            if (!string.IsNullOrEmpty(currentImageData.s_BACKGROUND))
            {
                imageBackground = Resources.Load<Texture2D>("Localization/" + currentImageData.s_BACKGROUND);
            }
            
        }

        if (imageBackground == null)
        {
            imageBackground = Resources.Load<Texture2D>(DEFAULT_BACKGROUND);
        }
        // A null foreground clears any texture left from an earlier show.
        foreground.mainTexture = imageForeground;
        background.mainTexture = imageBackground;
    }

}
