/*
 * Keeps one skill list entry in sync with its skill data and shows selection by tinting. Each
 * Redraw passes the entry's SkillItem to the shared skillInfo controller and then tweens the
 * background toward the selected or normal color; a click forwards this entry's index to the
 * owning list view.
 */
using DivinaMProtocol;
using UnityEngine;

public class CardSkillItemRenderer : AbstractItemRenderer
{
    private const float DEFAULT_SELECT_DURATION = 0.2f;

    public UISprite background;
    public UISprite MarkIcon;

    public Color selectedColor;

    public CardSkillController skillInfo;

    /// <summary>
    /// Replaced in Start by the background's own color, so this value only matters when there is no
    /// background.
    /// </summary>
    private Color normalColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);

    public bool ChangeColor = true;

    private void OnClick()
    {
        // Setting SelectedIndex on the list is what marks this entry as selected before it
        // redraws.
        if (this.listView != null)
        {
            this.listView.SelectedIndex = DataIndex;
        }
    }

    protected override void Start()
    {
        base.Start();
        if (background != null)
        {
            normalColor = background.color;
        }
    }

    protected override void Redraw()
    {
        SkillItem skillItem = data as SkillItem;
        skillInfo.CurrentSkillItem = skillItem;
        if (skillItem == null)
        {
            // With no skill the background is reset straight away.
            background.color = normalColor;
        }

        if (ChangeColor)
        {
            Color toColor = selected ? selectedColor : normalColor;
            // The tween only starts when the color actually differs, so redrawing an unchanged
            // entry does not restart the 0.2 second fade.
            if (background != null && background.color != toColor)
            {
                TweenColor.Begin(background.gameObject, DEFAULT_SELECT_DURATION, toColor);
                // The mark icon fades with the background, but only while it is active and only
                // when the background itself needed a change.
                if (MarkIcon != null && NGUITools.GetActive(MarkIcon))
                {
                    TweenColor.Begin(MarkIcon.gameObject, DEFAULT_SELECT_DURATION, toColor);
                }
            }
        }
    }
}
