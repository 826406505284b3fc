/*
 * Plays the end-of-match result screen for the local player. Show activates the group, fills in
 * the name, shows a bonus icon at random and sets a buff label, then hooks the win/lose tween's
 * finish. Update starts animating the score slider over a 1.5 second timer only after that
 * callback sets m_bWinFinish. When the gauge passes full, the caste-up group is shown once with
 * grade info, the overflow carries into a second fill from zero, and the timer restarts.
 */
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using System;

public class PVPFinalGetUIController : Singleton<PVPFinalGetUIController>
{
    public GameObject group;

    public GameObject winOrLoseSprite;
    public GameObject backgroundGroup;

    public GameObject finalGetInfoGroup;
    public UILabel playerNameLabel;
    public UISprite bonusItemSprite;
    public UILabel buffLabel;
    public UISlider scoreSlider;

    public GameObject casteUpGroup;
    public UILabel infoLabel;
    public UILabel casteLabel;
    public UISprite casteSprite;

    private float m_fOldScorePer;	//!<前に貯まっていた分
    private float m_fAddScorePer;	//!<足された分
    private CCountDownTimer scoreTimer;

    bool m_bShowLevelUp;
    bool m_bWinFinish;

 	void Awake()
	{
        scoreTimer = new CCountDownTimer(1.5f);
        m_bShowLevelUp = false;
        m_bWinFinish = false;
    }

    void Start()
    {
		
    }

    public void Show()
    {
        // If scoreSlider is missing, nothing else is set up and the tween callback is never
        // hooked, so Update stays idle.
        NGUITools.SetActive(group, true);

        if (scoreSlider == null)
        {
            return;
        }

        playerNameLabel.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name;

        m_fOldScorePer = 0f;
        scoreSlider.value = m_fOldScorePer;
        // A target above 1 makes the gauge wrap: 1.35 fills to full once, then refills from zero
        // to 0.35.
        m_fAddScorePer = 1.35f;

        // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1 and shows
        // the bonus icon about half the time.
        bool bonusItem = ( UnityEngine.Random.Range( 0, 2 ) > 0 )? true : false;
        if(bonusItem)
        {
            bonusItemSprite.gameObject.SetActive(true);
        }
        else
        {
            bonusItemSprite.gameObject.SetActive(false);
        }

        int iBuff = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.Buff;
        if(iBuff > 0)
        {
            buffLabel.gameObject.SetActive(true);
        }
        else
        {
            buffLabel.gameObject.SetActive(false);
        }

        SetWinFinish();
    }

    private void SetWinFinish()
    {
        TweenX tweenX = winOrLoseSprite.GetComponent<TweenX>();
        if(tweenX == null)
        {
            return;
        }

        EventDelegate.Add(tweenX.onFinished, new EventDelegate.Callback(NotifyWinFinish));
    }

    private void NotifyWinFinish()
    {
        backgroundGroup.SetActive(true);
        finalGetInfoGroup.SetActive(true);
        m_bWinFinish = true;
        return;
    }

    // Update is called once per frame
    void Update()
    {
        if(!group.activeSelf)
        {
            return;
        }

        if (!m_bWinFinish)
        {
            return;
        }

        if (scoreSlider == null)
        {
            return;
        }

        if (scoreTimer == null)
        {
            return;
        }

        scoreTimer.Update(-1f);
        if (!scoreTimer.IsStop)
        {
            if (m_bShowLevelUp)
            {
                casteUpGroup.SetActive( true );

                //一回だけ通過する
                m_bShowLevelUp = false;
                SetCasteUpInfo();

                //ゲージが上がり切ったらリセット
                if (m_fAddScorePer >= 1.0f)
                {
                    // With the 1.35 target, this leaves 0.35 and restarts from 0. Since 0.35 times
                    // a fraction never reaches 1, the level-up flag cannot be set again in this
                    // pass.
                    m_fAddScorePer -= 1.0f;
                    m_fOldScorePer = 0f;
                    scoreTimer.Reset();
					
                }
            }
            if (!scoreTimer.IsEnd)
            {
                //1フレームの時間で足す
                float fTimePer = (1f / scoreTimer.m_fSecTotal) * scoreTimer.m_fSecExe;
                float fAddScorePer = m_fOldScorePer + m_fAddScorePer * fTimePer;
                if (fAddScorePer >= 1.0f)
                {
                    //２回分入る時にメンバの挙動が混合しない様にするフラグ
                    m_bShowLevelUp = true;
                }

                scoreSlider.value = fAddScorePer;
            }
            else
            {
                // Once the timer reports its end, the slider is pinned to the full target of the
                // current pass.
                scoreSlider.value = m_fOldScorePer + m_fAddScorePer;
            }
        }
    }

    private void SetCasteUpInfo()
    {
        if(!casteUpGroup.activeSelf)
        {
            return;
        }
        int iCasteID = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.score;
        casteLabel.text = "[ " + ModuleBase<PVPModule>.Instance.GetGradeName(iCasteID) + " ]";
        casteSprite.spriteName = ModuleBase<PVPModule>.Instance.GetGradeIconName(iCasteID);
        Debug.Log("PVP Score : " + iCasteID.ToString());
    }

    private void PVPFinalGetFinish()
    {
        // Loads the scene two build indices before the current one.
        Application.LoadLevel( Application.loadedLevel - 2 );
    }

}
