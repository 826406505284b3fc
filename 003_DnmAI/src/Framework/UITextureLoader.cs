/*
 * Loads a texture through AssetManager by path and shows it on this object's UITexture. Load first
 * calls UnloadAndStop, then asks for the asset. A token that is already done completes at once;
 * otherwise Load subscribes to its completion and error events. Both handlers act only on the
 * current token, so an older request cannot overwrite a newer one.
 */
using UnityEngine;

/// <summary>
/// Shows a downloaded texture on this object's UITexture. While it loads, the loading mark
/// (loadingPrefab) is shown as a child; a new Load releases the texture loaded before.
/// </summary>
public class UITextureLoader : MonoBehaviour
{
	public GameObject loadingPrefab;

	private UITexture target;
	private IAssetToken token;
	private string loadedPath;
	private GameObject loadingMark;

	public UITexture Target
	{
		get
		{
			if (target == null)
			{
				target = GetComponent<UITexture>();
			}
			return target;
		}
	}

	public bool IsRunning
	{
		get { return token != null; }
	}

	protected virtual void Awake()
	{
		target = GetComponent<UITexture>();
	}

	public void Load(string path)
	{
		// A repeat of the same path is skipped while it loads or is shown. After a failed load the
		// token is null and no texture is set, so the same path loads again.
		if (string.IsNullOrEmpty(path) || (path == loadedPath && (IsRunning || Target.mainTexture != null)))
		{
			return;
		}
		UnloadAndStop();
		// loadedPath is set before the request, so even when LoadAsset returns null, the next
		// UnloadAndStop still unloads this path.
		loadedPath = path;
		IAssetToken t = Singleton<AssetManager>.Instance.LoadAsset(path);
		if (t == null)
		{
			return;
		}
		token = t;
		// A finished token completes right away, with no loading mark shown and no handlers added.
		if (t.IsDone)
		{
			CompleteHandler(t);
			return;
		}
		ShowLoading(true);
		t.OnComplete += CompleteHandler;
		t.OnError += ErrorHandler;
	}

	/// <summary>Stops a running load and releases the texture shown.</summary>
	public void UnloadAndStop()
	{
		if (token != null)
		{
			token.OnComplete -= CompleteHandler;
			token.OnError -= ErrorHandler;
			token = null;
		}
		ShowLoading(false);
		if (loadedPath != null && AssetManager.IsAvaiable)
		{
			Singleton<AssetManager>.Instance.UnloadAsset(loadedPath);
		}
		loadedPath = null;
		if (Target != null)
		{
			Target.mainTexture = null;
		}
	}

	/// <summary>Called with the loaded texture; puts it on the UITexture.</summary>
	protected virtual void OnAssetChange(Texture2D texture)
	{
		Target.mainTexture = texture;
		Target.enabled = texture != null;
	}

	private void CompleteHandler(IAssetToken t)
	{
		// Tokens replaced by a later Load or cleared by UnloadAndStop are ignored.
		if (t != token)
		{
			return;
		}
		t.OnComplete -= CompleteHandler;
		t.OnError -= ErrorHandler;
		token = null;
		ShowLoading(false);
		Texture2D texture = t.Content as Texture2D;
		AssetBundle bundle = t.Content as AssetBundle;
		// For a bundle, its mainAsset is used. Any other content gives null, which disables the
		// UITexture.
		if (texture == null && bundle != null)
		{
			texture = bundle.mainAsset as Texture2D;
		}
		OnAssetChange(texture);
	}

	private void ErrorHandler(IAssetToken t, string message)
	{
		if (t != token)
		{
			return;
		}
		Debug.LogWarning("UITextureLoader: " + t.Path + ": " + message);
		t.OnComplete -= CompleteHandler;
		t.OnError -= ErrorHandler;
		token = null;
		ShowLoading(false);
	}

	private void ShowLoading(bool show)
	{
		// At most one loading mark exists at a time; hiding destroys it.
		if (show && loadingMark == null && loadingPrefab != null)
		{
			loadingMark = NGUITools.AddChild(gameObject, loadingPrefab);
		}
		else if (!show && loadingMark != null)
		{
			Destroy(loadingMark);
			loadingMark = null;
		}
	}
}
