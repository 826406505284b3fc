/*
 * Fills a tooltip label with one line per bonus area, each value being the bonus's base value plus
 * the VIP bonus for its type, formatted through the UI text table.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class AreaBonusTooltip : TooltipBase<List<BonusAreaData>>
{
    public UILabel bonusField;

    public override void OnShow(List<BonusAreaData> bonusList)
    {
        if (bonusList == null)
        {
            bonusField.text = string.Empty;
            return;
        }

        var builder = new System.Text.StringBuilder();
        int count = bonusList.Count;
        for (int i = 0; i < count; i++)
        {
            var bonus = bonusList[i];
            BonusMapType type = (BonusMapType)bonus.m_iBonusType;

            // For example, a base of 10 and a VIP bonus of 5 for that type show 15 in the text.
            float value = bonus.m_iBonusValue + VIPUtility.GetVIPBonus(type);

            builder.Append(ConstDataUtil.GetUIText(bonus.m_iBonusNameID, value));

            // A line break goes between entries but not after the last, so two bonuses give
            // exactly two lines.
            if (i < count - 1)
                builder.AppendLine();
        }

        bonusField.text = builder.ToString();
    }
}
