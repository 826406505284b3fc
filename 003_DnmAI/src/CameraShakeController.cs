/*
 * Shakes parts of the scene with NGUI punch position tweens: the object this script sits on, the
 * actor root or the 3D scene root. Actor and scene shakes move along x by the stored strength.
 * Their duration comes from constant data once that has been read, with 0.5 seconds as the
 * fallback.
 */
using UnityEngine;
using Galnevia.Common;

public class CameraShakeController : Singleton<CameraShakeController> {
	protected GameObject m_RootActor;
	protected GameObject m_RootScene;
	protected Vector3 m_vPos = new Vector3(1f, 0f, 0f);
	protected float m_fShakeStrength = 0.75f;
	protected float m_fSec = 0.5f;

	public float ShakeSec
	{
		get{ return m_fSec; }
		set{ m_fSec = value; }
	}

	private void Awake() {
		m_RootScene = GameObject.Find("3D Root");
		m_RootActor = GameObject.Find("SceneObject");
		if(ConstDataReader.Instance.HaveReadData){
			m_fSec = ConstDataUtil.GetFVariable("CAMERA_SHAKE",0.5f);
		}
	}
	
	/// <summary>
	/// Example: strength 20 punches between (-20,-20,-20) and (20,20,20) over 0.5 seconds.
	/// </summary>
	public void ShakeCamera(float shakeStrength = 20f) {
		TweenPosition twPos = UITweener.Begin<TweenPosition>(this.gameObject, 0.5f);
		twPos.from = Vector3.one * -shakeStrength;
		twPos.to = Vector3.one * shakeStrength;
		twPos.method = UITweener.Method.Punch;
	}
	
	public void ShakeActor(float shakeStrength = 0.75f) {
		if(m_RootActor == null)
			return;
		TweenPosition twPos = UITweener.Begin<TweenPosition>(m_RootActor, m_fSec);
		twPos.from = m_vPos * -m_fShakeStrength;
		twPos.to = m_vPos * m_fShakeStrength;
		twPos.method = UITweener.Method.Punch;
	}
	
	public void ShakeScene() {
		if(m_RootScene == null)
			return;
		TweenPosition twPos = UITweener.Begin<TweenPosition>(m_RootScene, m_fSec);
		twPos.from = m_vPos * -m_fShakeStrength;
		twPos.to = m_vPos * m_fShakeStrength;
		twPos.method = UITweener.Method.Punch;
	}
}
