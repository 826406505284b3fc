/*
 * Plays a 2D skill cut-in on a strip panel. The panel fades in, the actor's attack sprite frames
 * play with the skill name, and the panel fades out when the animation finishes. When the fade-out
 * ends, the camera controller is switched back on and the panel hidden. About a second later, the
 * sprite animation is cleared, both alpha tweens are destroyed and the caller's callback runs.
 */
using UnityEngine;
using System.Collections;

public class CutInPlayer : Singleton<CutInPlayer> {

	public UIPanel m_PanelStrips;
	public CharacterSpriteAnimation m_CharacterSprite;
	public UISpriteAnimation m_SpriteAnimation;
	public CCountDownTimer m_Timer;
	public TweenAlpha m_TwFadeIn;
	public TweenAlpha m_TwFadeOut;
	public UILabel m_LabelSkillName;
	
	private System.Action OnFinishCallback;
	
	private long m_nActorID;

	// Use this for initialization
	public void Start () {
		TweenAlpha[] alphas = m_PanelStrips.GetComponents<TweenAlpha>();
		if( alphas.Length >= 2 )
		{
			m_TwFadeIn = alphas[0];
			m_TwFadeOut = alphas[1];
		}
	}
	
	public void StartCutIn (string sAtlasName, string sSkillName, long nID, System.Action onFinishCallback) {
		TweenAlpha[] alphas = m_PanelStrips.GetComponents<TweenAlpha>();
		if( alphas.Length >= 2 )
		{
			m_TwFadeIn = alphas[0];
			m_TwFadeOut = alphas[1];
		}
		NGUITools.SetActive(m_PanelStrips.gameObject, true);
		m_TwFadeIn = TweenAlpha.Begin(m_PanelStrips.gameObject, 0.5f, 1f);
		m_TwFadeIn.from = 0;
		
		m_LabelSkillName.text = sSkillName;
		UIAtlas atlas = ResourcesManager.LoadActorAtlas(sAtlasName);
		m_SpriteAnimation.sprite.atlas = atlas;
		m_nActorID = nID;
		OnFinishCallback = onFinishCallback;
		// Frame names are the atlas name plus a fixed attack suffix, so the atlas must hold frames
		// with that prefix.
		m_SpriteAnimation.namePrefix = m_SpriteAnimation.sprite.atlas.name + "_N_ATK01_";
		m_SpriteAnimation.ignoreTimeScale = true;
		m_SpriteAnimation.enabled = true;
		m_SpriteAnimation.sprite.enabled = true;
		m_SpriteAnimation.Reset();
		m_SpriteAnimation.onFinished	= AlphaFadeOut;
		
		Debug.Log("StartCutIn");
	}

	public void OnAlphaEnd()
	{
		bool isPlay = false;
		if(m_CharacterSprite.spriteAnimation.isPlaying == true)
		{
			isPlay = true;
		}
		
		Debug.Log("OnAlphaEnd = " + isPlay);
	}
	
	public void AlphaFadeOut(GameObject GetObj)
	{
		m_TwFadeOut = TweenAlpha.Begin(m_PanelStrips.gameObject, 1f, 0.01f);
		m_TwFadeOut.from = 1;
		// One-shot, so a kept tween that fades in next does not call Revert again.
		EventDelegate.Add(m_TwFadeOut.onFinished, Revert, true);
		Debug.Log("AlphaFadeOut");
	}
	
	public void Revert()
	{
		CameraController.m_bON = true;
		Debug.Log("Revert CameraController.m_bON = " + CameraController.m_bON);
		NGUITools.SetActive(m_PanelStrips.gameObject, false);
		StartCoroutine(FinishCutIn(OnFinishCallback));
	}
	private IEnumerator FinishCutIn(System.Action onFinishCallback)
	{
		// WaitForSeconds counts scaled time, so multiplying by the time scale keeps the wait near
		// one real second; at scale 2 it waits 2 scaled seconds.
		yield return new WaitForSeconds(1.0f * Time.timeScale);
		if(null != onFinishCallback)
		{
			// Cleanup runs only when a callback was given.
			m_SpriteAnimation.enabled = false;
			m_SpriteAnimation.sprite.enabled = false;
			m_SpriteAnimation.namePrefix = string.Empty;

			NGUITools.Destroy(m_TwFadeIn);
			NGUITools.Destroy(m_TwFadeOut);
			onFinishCallback();
		}
	}
}
