using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// フェードを挟んでシーンを切り替える
/// </summary>
public class SceneTransition : SingletonMonoBehaviour<SceneTransition>
{
	private const float FADE_TIME = 0.3f;

	void Awake()
	{
		if (this != Instance) {
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
	}

	public string GetSceneName()
	{
		return SceneManager.GetActiveScene().name;
	}

	public void LoadLevel(string sceneName)
	{
		StartCoroutine(Transition(sceneName));
	}

	private IEnumerator Transition(string sceneName)
	{
		// ミニゲームと派遣結果へはズームで入る
		bool zoom = (sceneName == "DailyMiniGame" || sceneName == "DispatchResult");
		FadeManager.Instance.FadeIn(FADE_TIME, zoom);
		yield return new WaitForSeconds(FADE_TIME);

		SceneManager.LoadScene(sceneName);
		yield return null;

		if (zoom) {
			FadeManager.Instance.ZoomOut(FADE_TIME);
		} else {
			FadeManager.Instance.FadeOut(FADE_TIME);
		}
	}
}
