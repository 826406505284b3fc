/*
 * Shows a stage's AP cost on a normal or elite background, plus a remaining-plays counter that is
 * hidden when the total is zero or less.
 */
using UnityEngine;

/// <summary>
/// 用來表示消耗AP的標記
/// </summary>
public class APMark : MonoBehaviour
{
    public UILabel APField;
    public GameObject normalBG;
    public GameObject eliteBG;
    public GameObject timesGroup;
    public UILabel timesField;

    public void UpdateAP(int cost, bool isElite)
    {
        APField.text = cost.ToString();
        NGUITools.SetActive(normalBG, !isElite);
        NGUITools.SetActive(eliteBG, isElite);
    }

    public void UpdateTimes(int nowTimes, int totalTimes, int vipTimes)
    {
        if (totalTimes <= 0)
        {
            timesGroup.SetActive(false);
            return;
        }

        timesGroup.SetActive(true);
        totalTimes += vipTimes;
        // Example: nowTimes 2, totalTimes 3 and vipTimes 2 show 3/5.
        timesField.text = string.Format("{0}/{1}", totalTimes - nowTimes, totalTimes);
    }
}
