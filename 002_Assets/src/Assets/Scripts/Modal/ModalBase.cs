using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// モーダルの基底。プレハブを生成して開き、拡大縮小で開閉する
/// </summary>
public class ModalBase : MonoBehaviour
{
	private const string PREFAB_PATH = "Prefabs/Modal/";
	private const float ANIMATION_TIME = 0.2f;

	/// <summary>
	/// 閉じる時のSE
	/// </summary>
	public SoundManager.SE closeSe = SoundManager.SE.BUTTON_CANCEL;

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public Button close;

	public bool closeAnimationNow { get; private set; }

	private float animationTime = -1f;

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="prefabName">プレハブ名(開いたモーダルの名前にもなる)</param>
	/// <param name="other">他に開いているモーダル</param>
	public static T Open<T>(string prefabName, GameObject other = null) where T : ModalBase
	{
		GameObject obj = Instantiate(Resources.Load<GameObject>(PREFAB_PATH + prefabName));
		obj.name = prefabName;
		obj.transform.SetParent(GetParent(other), false);
		T modal = obj.GetComponent<T>();
		modal.transform.localScale = Vector3.zero;
		modal.animationTime = 0f;
		return modal;
	}

	/// <summary>
	/// 同じモーダルが開いていなければ開く。開いていればnull
	/// </summary>
	public static T OpenOnce<T>(string prefabName, GameObject other = null) where T : ModalBase
	{
		return IsOpened(prefabName) ? null : Open<T>(prefabName, other);
	}

	public static bool IsOpened(string prefabName)
	{
		return GameObject.Find(prefabName) != null;
	}

	private static Transform GetParent(GameObject other)
	{
		if (other != null) {
			return other.transform.parent;
		}
		GameObject canvas = GameObject.Find("ModalCanvas");
		if (canvas != null) {
			return canvas.transform;
		}
		Canvas current = FindObjectOfType<Canvas>();
		return (current != null) ? current.transform : null;
	}

	public virtual void Update()
	{
		if (animationTime < 0f) {
			return;
		}
		animationTime += Time.deltaTime;
		float rate = Mathf.Min(animationTime / ANIMATION_TIME, 1f);
		transform.localScale = Vector3.one * (closeAnimationNow ? 1f - rate : rate);
		if (rate < 1f) {
			return;
		}
		animationTime = -1f;
		if (closeAnimationNow) {
			FinishCloseAnimation();
		} else {
			FinishOpenAnimation();
		}
	}

	public virtual void FinishOpenAnimation()
	{
	}

	protected virtual void FinishCloseAnimation()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// SEを鳴らして閉じる
	/// </summary>
	public virtual void Close()
	{
		if (closeAnimationNow) {
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(closeSe);
		CloseAnimation();
	}

	/// <summary>
	/// 閉じるアニメーションの後に破棄する
	/// </summary>
	public virtual void CloseAnimation()
	{
		if (closeAnimationNow) {
			return;
		}
		closeAnimationNow = true;
		animationTime = 0f;
	}

	/// <summary>
	/// ゲームをやり直す(今のシーンを読み直す)
	/// </summary>
	public virtual void GameRestart()
	{
		CloseAnimation();
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel(SingletonMonoBehaviour<SceneTransition>.Instance.GetSceneName());
	}
}
