/*
 * Runs scene loads as coroutines on a component. Create attaches it to the given object, otherwise
 * to the object tagged System, otherwise to a new object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 非同期でシーンを読み込むコンポーネント。
/// 進捗状況を確認したい場合は<see cref="Load"/>もしくは<see cref="LoadAdditive"/>
/// の<see cref="AsyncOperation"/>を参照する。
/// </summary>
public class ScenesLoader : MonoBehaviour
{
	public static ScenesLoader Create(GameObject baseObject)
	{
		GameObject obj = baseObject;
		// FindGameObjectWithTag throws when the tag is not defined, and the empty catch lets that
		// case fall through to creating a new object.
		if (obj == null) {
			try {
				obj = GameObject.FindGameObjectWithTag("System");
			}
			catch { }
		}

		if (obj == null) {
			obj = new GameObject("__ScenesLoader__");
		}

		var loader = obj.AddComponent<ScenesLoader>();
		loader.Init();

		return loader;
	}

	protected void Init()
	{
	}

	public void LoadSceneAdditive(string sceneName)
	{
		StartCoroutine(LoadAdditive(sceneName));
	}

	IEnumerator LoadAdditive(string sceneName)
	{
		var async = Application.LoadLevelAdditiveAsync(sceneName);
		// Yielding the AsyncOperation resumes the coroutine only after loading finishes.
		yield return async;
	}

	public void LoadScene(string sceneName)
	{
		StartCoroutine(Load(sceneName));
	}

	IEnumerator Load(string sceneName)
	{
		var async = Application.LoadLevelAsync(sceneName);
		yield return async;
	}
}
