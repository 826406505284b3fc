/*
 * Writes one ranking row from a PVPRankInfo: rank, name, score, a grade name derived from the
 * score, and total wins when that optional label is assigned.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;



public class PVPRankListItem : MonoBehaviour
{
    public UILabel labelRanking;
    public UILabel labelName;
    public UILabel labelGrade;
    public UILabel labelScore;
    public UILabel labelTotalWins;

    public void SetData(PVPRankInfo info)
    {
        labelRanking.text = info.rank.ToString();
        labelName.text = info.name;
        labelGrade.text = ModuleBase<PVPModule>.Instance.GetGradeName(info.score);
        labelScore.text = info.score.ToString();

        if (labelTotalWins != null)
        {
            labelTotalWins.text = info.totalWin.ToString();
        }
    }
}
