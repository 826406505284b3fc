using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a scene behind the loading screen (LoadingPrefab, shown on top while loading) and
/// reports when the new scene is in. Scenes themselves are engine data.
/// </summary>
public class UISceneLoader : MonoBehaviour
{
	public GameObject LoadingPrefab;

	public event System.Action SceneLoadedEvent;

	private GameObject loadingScreen;

	public bool IsLoading { get; private set; }

	public void LoadLevel(string name)
	{
		if (IsLoading)
		{
			return;
		}
		IsLoading = true;
		if (LoadingPrefab != null)
		{
			loadingScreen = (GameObject)Instantiate(LoadingPrefab);
			DontDestroyOnLoad(loadingScreen);
		}
		StartCoroutine(Load(name));
	}

	private IEnumerator Load(string name)
	{
		// One frame first, so the loading screen is up before the scene changes.
		yield return null;
		Application.LoadLevel(name);
		// The load takes effect at the end of the frame; the next frame runs in the new scene.
		yield return null;
		if (loadingScreen != null)
		{
			Destroy(loadingScreen);
			loadingScreen = null;
		}
		IsLoading = false;
		if (SceneLoadedEvent != null)
		{
			SceneLoadedEvent();
		}
	}
}
