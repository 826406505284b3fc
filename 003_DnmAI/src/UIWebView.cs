/*
 * Ties a native web view, driven through the static WebMediator, to a UI rectangle whose top-left
 * corner is this object's local position and whose width and height are its local scale. Enabling
 * shows the view and schedules a margin update for the next Update; disabling hides it. While the
 * view is visible, each Update drains WebMediator's message queue into the virtual MessageHandler,
 * which raises OnMessage.
 */
using UnityEngine;
using System;

public class UIWebView : MonoBehaviour 
{
	private const string BLANK_PAGE = "about:Blank";
	//-----------------------------------
	// Properties
	//-----------------------------------	
	protected Transform cachedTransform;
	private string nowURL;
	private Vector3 screenTopLeft;
	private Vector3 screenBottomRight;
	/// <summary>
	/// Set by Show so ResetWindow runs on the following Update rather than inside OnEnable.
	/// </summary>
	private bool isResetWindow;
	
	//-----------------------------------
	// Events
	//-----------------------------------	
    public event Action<WebMediatorMessage> OnMessage;
	
	//-----------------------------------
	// Properties
	//-----------------------------------
	public string NowURL { get { return nowURL; } }
	public float ScreenWidth { get { return screenBottomRight.x-screenTopLeft.x; } }
	/// <summary>
	/// Screen y grows upward here, so the top edge has the larger y.
	/// </summary>
	public float ScreenHeight { get { return (screenTopLeft.y-screenBottomRight.y); } }
	
	//-----------------------------------
	// User Events
	//-----------------------------------
	private void Awake()
	{
		cachedTransform = transform;
		Hide();
	}
	
	private void OnEnable()
	{
		Show();
	}
	
	private void OnDisable()
	{
		Hide();
	}
	
	private void Update()
	{
		if(isResetWindow)
		{
			isResetWindow = false;
			ResetWindow();
		}
		
		if(WebMediator.IsVisible())
		{
			ProcessMessages();
		}
	}
	
	//-----------------------------------
	// Operations
	//-----------------------------------
	/// <summary>
	/// 顯示空白頁
	/// </summary>
	public void ShowBlank() 
	{
		LoadURL(BLANK_PAGE);
	}
	
	/// <summary>
	/// 讀取指定網頁
	/// </summary>
	public void LoadURL(string url,params string[] values)
	{
		if(string.IsNullOrEmpty(url))
		{
			return;
		}
		
		// Example: page with a=1 and b=2 becomes page?a=1&b=2; page?x=1 becomes page?x=1&a=1&b=2;
		// a URL already ending in ? or & gets the values directly.
		if(values!=null && values.Length>0)
		{
			var builder = new System.Text.StringBuilder(url);
			if(url.LastIndexOf("?")==-1)
			{
				builder.Append("?");
			}
			else if(!url.EndsWith("?") && !url.EndsWith("&"))
			{
				builder.Append("&");
			}
			int size = values.Length;
			for(int i=0;i<size;i++)
			{
				builder.Append(values[i]);
				if(i!=size-1)
				{
					builder.Append("&");
				}
			}
			nowURL = builder.ToString();
		}
		else
		{
			nowURL = url;
		}
		Debug.Log(nowURL);
		WebMediator.LoadUrl(nowURL);
	}
	
	/// <summary>
	/// 重讀現在網址
	/// </summary>
	public void Refresh()
	{
		// Before any load nowURL is null, and LoadURL then returns without doing anything.
		LoadURL(nowURL);
	}
	
	/// <summary>
	/// 重置視窗大小
	/// </summary>
	public void ResetWindow()
	{
		Vector3 pos = cachedTransform.localPosition;
		Vector3 scale = cachedTransform.localScale;
		var point = new Vector3(pos.x + scale.x,pos.y - scale.y);
		point = cachedTransform.parent.TransformPoint(point);
		
		screenBottomRight = UIHelper.WorldToScreen(point);
		screenTopLeft = UIHelper.WorldToScreen(cachedTransform.position);
		
		// Example on an 800 by 600 screen with top-left at (100, 500) and bottom-right at (700,
		// 100): margins are left 100, top 100, right 100, bottom 100.
		int top = (int)(Screen.height - screenTopLeft.y);
		int left = (int)screenTopLeft.x;
		int right = (int)(Screen.width - screenBottomRight.x);
		int bottom = (int)screenBottomRight.y;
		WebMediator.SetMargin(left,top,right,bottom);
	}
	
	//-----------------------------------
	// Internal Operations
	//-----------------------------------
	private void ProcessMessages()
	{
		while(true)
		{
			var message = WebMediator.PollMessage();
			if(message==null)
			{
				break;
			}
			
			MessageHandler(message);
		}
	}
	
	protected virtual void MessageHandler(WebMediatorMessage message)
	{
		Debug.Log(message.path);
		if(OnMessage!=null)
		{
			OnMessage(message);
		}
	}
	
	private void Show()
	{
		WebMediator.Show();
		isResetWindow = true;
	}
	
	private void Hide()
	{
		WebMediator.Hide();
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		if(Application.isPlaying)
		{
			Gizmos.color = WebMediator.IsVisible()?Color.blue:Color.gray;
		}		
		else
		{
			Gizmos.color = Color.gray;
		}
		// The unit cube offset by (0.5, -0.5) spans right and down from the origin, so with the
		// scale in the matrix it covers the same rectangle ResetWindow measures.
		Gizmos.DrawCube(new Vector3(0.5f,-0.5f,0),Vector3.one);
	}
}
