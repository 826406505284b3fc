/*
 * Shows one help topic. OnShow takes the row index that is passed in, or keeps the last one when
 * none is given, and reads the title and content from HELP_TIP. The content is added to the text
 * list with each escaped \n turned into a line break. The scrollbar is hidden when the text fits
 * and otherwise reset to the top. OnHideLater clears the list, so each show starts empty.
 */
using Galnevia.Common;
using UnityEngine;

public class HelpContentController : UIViewContainer
{
    public UILabel LabelTitle;
    public UITextList TextListContent;

    protected override void OnShow(object info)
    {
        if(info != null)
        {
            ContentIndex = (int)info;
        }

        DataRow helpRow = ConstDataReader.Instance.GetRow("HELP_TIP", ContentIndex);
        if (helpRow != null)
        {
            titleName = helpRow.Field<string>("s_TITLE");
            LabelTitle.text = titleName;

            string content = helpRow.Field<string>("s_CONTENT");
            // Stored content writes line breaks as the two characters backslash and n, and these
            // are replaced with real newlines.
            TextListContent.Add(content.Replace("\\n", "\n"));

            if (TextListContent.textLabel != null)
            {
                TextListContent.textLabel.color = new Color(0f, 0f, 0f);
            }

            UIScrollBar scrollBar = TextListContent.scrollBar as UIScrollBar;
            if (scrollBar != null)
            {
                // A bar size of 1 means the bar fills the track, so there is nothing to scroll.
                if (scrollBar.barSize == 1.0f)
                {
                    NGUITools.SetActive(scrollBar.gameObject, false);
                }
                else
                {
                    NGUITools.SetActive(scrollBar.gameObject, true);
                    scrollBar.value = 0.0f;
                }
            }
        }
    }

    protected override void OnHideLater()
    {
        TextListContent.Clear();
    }

    public override string Title
    {
        get
        {
            // This is null until an OnShow finds its HELP_TIP row.
            return titleName;
        }
    }

    private int ContentIndex;
    private string titleName;
}
