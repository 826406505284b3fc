/*
 * Wraps a UI object's sprite or texture, collider and DNMIcon so callers can set its icon, tint
 * and locked state. Lock combines darkening with turning clicks off.
 */
using UnityEngine;
using System;

/** 一個可以簡單設置 Sprite， Texture 的 UI 元件
 */
public class UISpriteBtn
{
	public UISprite m_Sprite = null;
	public Collider m_Collider = null;
	public DNMIcon m_DnmIcon = null;
	public Int32 m_nIconValue = 0;
	public UITexture m_Texture = null;
	bool isTexture = false;
	
	public UISpriteBtn(GameObject Obj)
	{
		if (Obj != null)
		{
			m_Sprite = Obj.GetComponent<UISprite>();
			m_Collider = Obj.GetComponent<BoxCollider>();
			m_DnmIcon = Obj.GetComponent<DNMIcon>();
			m_Texture = Obj.GetComponent<UITexture>();
		}
		
		if(m_Sprite == null && m_Texture != null)
		{
			// Texture mode applies only when there is no sprite, and it changes the unlock tint.
			isTexture = true;
		}
	}
	
	/// <summary>
	/// The locked tint is dark gray; sprites unlock to mid gray and textures to white.
	/// </summary>
	public static Color ms_cLockColor = new Vector4(0.125f, 0.125f, 0.125f, 1);
	public static Color ms_cUnLockColor = new Vector4(0.5f, 0.5f, 0.5f, 1);
	public static Color ms_cTextureUnLockColor = new Vector4(1f, 1f, 1f, 1);

	public void SetICON(params object[] values)
	{
		if (m_DnmIcon == null)
		{
			return;
		}
		
		if (values == null)
		{
			return;
		}
		
		if (values.Length <= 0)
		{
			return;
		}
		
		Int32 nValue = Convert.ToInt32(values[0]);
		
		// The first value is cached, so repeating it, or passing 0 before any other value, does
		// nothing. A positive value passes every argument to UpdateValue, while any other value
		// unloads the icon.
		if (m_nIconValue == nValue)
		{
			return;
		}

		if (nValue > 0)
		{
			m_DnmIcon.UpdateValue(values);
		}
		else
		{
			m_DnmIcon.UnloadAndStop();
		}

		m_nIconValue = nValue;
	}
	
	public void SetColor(Color Value)
	{
		if (m_Sprite != null)
		{
			m_Sprite.color = Value;
		}
		
		if(m_Texture != null)
		{
			m_Texture.color = Value;
		}
	}
	
	public void SetLock(bool bLock)
	{
		if (m_Collider == null)
		{
			return;
		}
		
		// A locked button has its collider disabled; without a collider only the tint changes.
		m_Collider.enabled = !bLock;
	}
	
	public void Lock(bool bLock)
	{
		if (bLock)
		{
			SetColor(ms_cLockColor);
		}
		else
		{
			if(!isTexture)
			{
				SetColor(ms_cUnLockColor);
			}else
			{
				SetColor(ms_cTextureUnLockColor);
			}
		}
		
		SetLock(bLock);
	}
}
