/*
 * Row widget for one stage in the stage list: setters write text into its labels, and ShowClear
 * and ShowNew switch between two state markers.
 */
using UnityEngine;

public class StageListViewItem : UIListViewItem
{
    public UILabel m_StageName;
    public UILabel m_About;
    public UILabel m_Bonus;
    public UILabel m_Energy;
    public UILabel m_Rounds;

    public GameObject m_ClearState;
    public GameObject m_NewState;

    public void SetNameText(string s)
    {
        m_StageName.text = s;
    }

    public void SetAboutText(string s)
    {
        m_About.text = s;
    }

    public void SetBonusText(string s)
    {
        m_Bonus.text = s;
    }

    public void SetEnergyText(string s)
    {
        m_Energy.text = s;
    }

    public void SetRoundsText(string s)
    {
        m_Rounds.text = s;
    }

    /// <summary>
    /// The two markers exclude each other; each call turns one on and the other off.
    /// </summary>
    public void ShowClear()
    {
        NGUITools.SetActive(m_ClearState, true);
        NGUITools.SetActive(m_NewState, false);
    }

    public void ShowNew()
    {
        NGUITools.SetActive(m_ClearState, false);
        NGUITools.SetActive(m_NewState, true);
    }
}
