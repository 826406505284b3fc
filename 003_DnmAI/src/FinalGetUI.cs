/*
 * Runs the result screen's reward animation as a chain of stages polled in Update. Once the
 * "Sprite - ShowWin1" tween finishes, a 0.7 s wait shows the player name and EXP bar, then a 1.5 s
 * timer fills the bar from the old EXP toward the new. Each time the bar passes full, the level-up
 * panels appear with before and after stats and the timer restarts for the remainder. After that
 * the gained money counts up over 1 s, and when that timer ends NotifyAlphaStart fades the named
 * panels. Start reads the old EXP and gold saved before the battle and the current values from the
 * player module.
 */
using UnityEngine;
using DnmAI;

public class FinalGetUI : MonoBehaviour
{
	public UISlider SliderExp = null;
	public CCountDownTimer ExpTimer = null;
	
	public float m_fCurExpPer;
	public float m_fAddExpPer;
	
	public UILabel m_LabelPlayerName = null;
	public UIPanel m_PanelLevelUp = null;
	public UISprite m_SpriteInfoBg = null;
	public UISprite m_SpriteInfoBgS = null;
	public UISprite m_SpriteInfoBgB = null;
	
	public UISprite m_SpriteLvLight = null;
	
	public GameObject m_GroupCurInfo = null;
	public GameObject m_GroupNewInfo = null;
	
	public UIPanel m_PanelArrow = null;
	
	public GameObject m_GroupMoney = null;
	public UILabel LabelMoney = null;
	public CCountDownTimer MoneyTimer = null;
	public CCountDownTimer MoneyDelayTimer = null;
	public long m_n64CurMoney = 0;
	public long m_n64AddMoney = 0;
	
	protected CCountDownTimer WaitWinTimer = null;
	protected bool m_bWinFinish = false;
	protected bool m_bWaitWinEnd = false;
	protected bool m_bStartAddMoney = false;
	protected bool m_bShowLevelUp = false;
	private int playerTempLv;
	
	public UILabel CurLvLabel;
	public UILabel CurApLabel;
	public UILabel CurSpLabel;		
	public UILabel CurCostLabel;
	
	public UILabel NewLvLabel;
	public UILabel NewApLabel;
	public UILabel NewSpLabel;
	public UILabel NewCostLabel;
	void Awake()
	{
		// These durations set the pacing: 0.7 s after the win tween, 1.5 s per EXP bar pass, no
		// delay before the money count and 1 s of counting.
		WaitWinTimer = new CCountDownTimer(0.7f);
		ExpTimer = new CCountDownTimer(1.5f);
		MoneyTimer = new CCountDownTimer(1f);
		MoneyDelayTimer = new CCountDownTimer(0f);
		
		m_bWinFinish = false;
		m_bWaitWinEnd = false;
		m_bStartAddMoney = false;
		m_bShowLevelUp = false;
	}

	// Use this for initialization
	void Start () 
	{
		if (SliderExp == null)
		{
			return;
		}
		
		if (MoneyTimer == null)
		{
			return;
		}
		
		Galnevia.Common.DataTable levelDt = Galnevia.Common.ConstDataReader.Instance.GetTable("LEVEL_DATA");
		
		int oldEXP = ModuleBase<SaveDataMgr>.Instance.OldEXP;
		playerTempLv = ConstDataUtil.GetPlayerLevel(oldEXP,1); 
		//获取玩家当前等级
		int NowLevel = levelDt.Rows[playerTempLv].Field<int>("n_STAR0_TOTALEXP");				
		// Start fraction = (n_EXP - (row total - oldEXP)) / n_EXP. With n_EXP 100, a row total of
		// 500 and oldEXP 460, the bar starts at 0.6; gaining 60 EXP gives m_fAddExpPer 0.6, so the
		// bar aims at 1.2 and triggers a level-up.
		int n_EXP = levelDt.Rows[playerTempLv].Field<int>("n_EXP");
		if (n_EXP > 0)
		{			
			SliderExp.value = (float)(n_EXP - (NowLevel - oldEXP))/ (float)n_EXP;
			m_fCurExpPer = SliderExp.value;
			
			int newEXP = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
			m_fAddExpPer = (float)(newEXP - oldEXP)/(float)n_EXP;
		}
		else
		{
			// A row with no EXP requirement shows an empty bar and animates nothing.
			SliderExp.value = 0f;
			m_fCurExpPer = SliderExp.value;			
			m_fAddExpPer = 0f;
		}	

		// 获取金币		
		if(Singleton<DnmAIModule>.Instance.UseServerData)		
		{
			// The money gain is the current gold minus the gold saved before the battle, and it is
			// also written to the "Label - AddMoney" child with a plus sign.
			m_n64CurMoney = ModuleBase<SaveDataMgr>.Instance.OldGold;
		m_n64AddMoney = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold - m_n64CurMoney;
			
		GameObject obj = m_GroupMoney.FindInChild("Label - AddMoney") as GameObject;
		if (obj)
		{
			UILabel lb = obj.GetComponent<UILabel>();
			if (lb)
			{
				lb.text = "+" + m_n64AddMoney.ToString();
			}
		}
		
		
	}
		else
		{
			// Without server data, fixed amounts are counted instead.
			m_n64CurMoney = 10965;
			m_n64AddMoney = 10000;
		}
		
		// The fade of the result panels is triggered by the money count timer ending.
		MoneyTimer.OnTimeEnd = NotifyAlphaStart;
		
		SetWinFinish();
	}
	
	public void SetWinFinish()
	{		
		TweenX sprTween = DnmAIModule.GetComponent<TweenX>("Sprite - ShowWin1");
		if (sprTween == null)
		{
			return;
		}
		
		// Update does nothing until this callback sets m_bWinFinish.
		EventDelegate.Add(sprTween.onFinished, NotifyWinFinish);		
	}
	
	public void NotifyWinFinish()
	{
		m_bWinFinish = true;
		
		// WaitWinTimer ends in NotifyWaitWinEnd, which opens the EXP stage.
		WaitWinTimer.OnTimeEnd = NotifyWaitWinEnd;
		
		NGUITools.SetActive(m_SpriteInfoBgS.gameObject, true);
		NGUITools.SetActive(m_SpriteInfoBgB.gameObject, true);
	}
	
	public void NotifyWaitWinEnd()
	{
		m_LabelPlayerName.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name; 
		NGUITools.SetActive(m_LabelPlayerName.gameObject, true);
		
		NGUITools.SetActive(SliderExp.gameObject, true);
		
		m_bWaitWinEnd = true;
	}
	
	public void NotifyStartAddMoney()
	{
		TweenY tweenOb = DnmAIModule.GetComponent<TweenY>("Label - AddMoney");		
		TweenAlpha tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Label - AddMoney");		
		if (tweenOb != null)
		{
			tweenOb.Play(true);
		}
		
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}
	}

	public void NotifyAlphaStart()
	{
		TweenAlpha tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Panel - Arrow");
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}
		
		tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Panel - GetBg");
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}
		
		tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Panel - LevelUp");
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}
		
		tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Sprite - InfoBg");
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}		
		
		tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Sprite - InfoBgB");
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}
		
		tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Sprite - InfoBgS");
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}
		
		tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Panel - Money1");
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}
		
		tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Panel - MoneyBg1");
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}
		
		tweenAlp = DnmAIModule.GetComponent<TweenAlpha>("Panel - Alpha");
		if (tweenAlp != null)
		{
			tweenAlp.Play(true);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Stages are gated in order: win tween finished, wait timer ended, EXP bar done, then the
		// money count. Each return keeps the later stages waiting.
		if (!m_bWinFinish)
		{			
			return;
		}
		
		WaitWinTimer.Update(-1f);
		
		if (!m_bWaitWinEnd)
		{
			return;
		}
		
		if (SliderExp == null)
		{
			return;
		}
		
		if (ExpTimer == null)
		{
			return;
		}
		
		ExpTimer.Update(-1f);
		if (!ExpTimer.IsStop)
		{			
			// m_bShowLevelUp was set on an earlier frame when the bar reached 1.
			if (m_bShowLevelUp)
			{
				NGUITools.SetActive(m_PanelLevelUp.gameObject, true);
				NGUITools.SetActive(m_SpriteInfoBg.gameObject, true);
				NGUITools.SetActive(m_SpriteLvLight.gameObject, true);
				
				NGUITools.SetActive(m_GroupCurInfo.gameObject, true);
				NGUITools.SetActive(m_GroupNewInfo.gameObject, true);
				 
				NGUITools.SetActive(m_PanelArrow.gameObject, true);
				
				m_bShowLevelUp = false;
				
				//设置玩家相关信息如体力,体力上限,sp,cost等相关信息.
				SetPlayerInfo();
				
				// SetPlayerInfo ran with the old row. The level index then advances and the bar
				// restarts empty with the EXP past the old row's total, e.g. 520 against 500 with
				// a next requirement of 200 gives 0.1, and ExpTimer is reset for that pass.
				Galnevia.Common.DataTable levelDt = Galnevia.Common.ConstDataReader.Instance.GetTable("LEVEL_DATA");
				int NowLevel = levelDt.Rows[playerTempLv].Field<int>("n_STAR0_TOTALEXP");
				
				playerTempLv = playerTempLv +1;
				int n_EXP = levelDt.Rows[playerTempLv].Field<int>("n_EXP");
				int PalyerNowLevel = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp;
				
				if (PalyerNowLevel >= NowLevel)
				{
					m_fAddExpPer = (float)(PalyerNowLevel - NowLevel)/(float)n_EXP;						
					m_fCurExpPer = 0f;					
					
					ExpTimer.Reset();
				}
			}
			
			// Bar = m_fCurExpPer + m_fAddExpPer × (m_fSecExe / m_fSecTotal); with 0.6, 0.6 and a
			// fraction of 0.5 that is 0.9.
			if (!ExpTimer.IsEnd)
			{
				float fPer = (1f / ExpTimer.m_fSecTotal) * ExpTimer.m_fSecExe;
				float fSliderValue = m_fCurExpPer + (m_fAddExpPer * fPer);
				if(fSliderValue >= 1f)
				{	
					m_bShowLevelUp = true;
				}
				SliderExp.value = fSliderValue;
				return;
			}
			else
			{
				// When the timer ends, the bar snaps to its target and the money group appears;
				// execution falls through to the money stage on the same frame.
				SliderExp.value = m_fCurExpPer + m_fAddExpPer;			
				NGUITools.SetActive(m_GroupMoney.gameObject, true);
			}
		}
		
		// The gain label's move and fade tweens are started a single time.
		if (!m_bStartAddMoney)
		{
			NotifyStartAddMoney();
			m_bStartAddMoney = true;
		}
		
		MoneyDelayTimer.Update(-1f);
		
		if (!MoneyDelayTimer.IsEnd)
		{
			return;
		}
		
		if (MoneyTimer == null)
		{
			return;
		}
		
		if (LabelMoney == null)
		{
			return;
		}
		
		MoneyTimer.Update(-1f);
		if (!MoneyTimer.IsEnd)
		{			
			//计数进程
			float fPer = (1f / MoneyTimer.m_fSecTotal) * MoneyTimer.m_fSecExe;
			// Shown gold = old gold + gain × timer fraction, truncated, so 1000 and 500 at 0.4
			// show 1200; the end shows the full sum.
			long n64Add = (long)((float)m_n64AddMoney*fPer);
			long n64ShowMoney = m_n64CurMoney + n64Add;
			LabelMoney.text = n64ShowMoney.ToString();
		}
		else
		{
			long n64ShowMoney = m_n64CurMoney + m_n64AddMoney;
			LabelMoney.text = n64ShowMoney.ToString();
		}		
	}
	
	private void SetPlayerInfo()
	{
		// Any missing label or group, or a missing level table, leaves the stat panel untouched.
		if(m_GroupCurInfo == null||m_GroupNewInfo == null)
		{
			return;
		}
		
		if(CurLvLabel == null || CurApLabel == null || CurSpLabel == null || CurCostLabel == null)
		{
			return;
		}
		
		if(NewLvLabel == null || NewApLabel == null || NewSpLabel == null || NewCostLabel == null)
		{
			return;	
	}
		
		Galnevia.Common.DataTable levelDt = Galnevia.Common.ConstDataReader.Instance.GetTable("LEVEL_DATA");
		if(levelDt == null)
		{
			return;
		}
		
		//当前信息
		int NowLevel = levelDt.Rows[playerTempLv].Field<int>("n_STAR0_TOTALEXP");
		// Current stats come from row playerTempLv and new ones from the next row, with both costs
		// including the VIP party-cost bonus. The level numbers are derived from each row's total
		// EXP.
		int NowMaxAP =  levelDt.Rows[playerTempLv].Field<int>("n_MAX_ACT");
		int NowMaxSp = levelDt.Rows[playerTempLv].Field<int>("n_MAX_BATTLE");
		int NowTongYuLan = levelDt.Rows[playerTempLv].Field<int>("n_MAX_COST");
		NowTongYuLan += ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(DivinaMProtocol.VIPFunction.PartyCost);//加上vip的加成
		
		CurLvLabel.text = ConstDataUtil.GetPlayerLevel(NowLevel,1).ToString();
		CurApLabel.text = NowMaxAP.ToString();
		CurSpLabel.text = NowMaxSp.ToString();
		CurCostLabel.text = NowTongYuLan.ToString();
		
		//新信息
		int nextLv = playerTempLv+1;		
		int NextLevel = levelDt.Rows[nextLv].Field<int>("n_STAR0_TOTALEXP");
		int NextMaxAP =  levelDt.Rows[nextLv].Field<int>("n_MAX_ACT");
		int NextMaxSp = levelDt.Rows[nextLv].Field<int>("n_MAX_BATTLE");
		int NextTongYuLan = levelDt.Rows[nextLv].Field<int>("n_MAX_COST");
		NextTongYuLan += ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(DivinaMProtocol.VIPFunction.PartyCost); //加上vip的加成
		
		NewLvLabel.text = ConstDataUtil.GetPlayerLevel(NextLevel,1).ToString();
		NewApLabel.text = NextMaxAP.ToString();
		NewSpLabel.text = NextMaxSp.ToString();
		NewCostLabel.text = NextTongYuLan.ToString();
		
		//变化数值标色
		if((NextMaxAP - NowMaxAP) > 0)
		{
			// Stats that rise are colored yellow on both labels, and the others white.
			CurApLabel.color = Color.yellow;
				NewApLabel.color = Color.yellow;
		}else
		{
			CurApLabel.color = Color.white;
			NewApLabel.color = Color.white;
	}
		
		if((NextMaxSp - NowMaxSp) > 0)
		{
			CurSpLabel.color = Color.yellow;
				NewSpLabel.color = Color.yellow;
		}else
		{
			CurSpLabel.color = Color.white;
			NewSpLabel.color = Color.white;	
		}
		
		if((NextTongYuLan - NowTongYuLan) > 0)
		{
			CurCostLabel.color = Color.yellow;
				NewCostLabel.color = Color.yellow;
		}else
		{
			CurCostLabel.color = Color.white;
			NewCostLabel.color = Color.white;	
		}
	}
}
