using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Webページのモーダル (お知らせ・ヘルプなど)。ページは読み込まずURLを表示する
/// </summary>
public class ModalWebView : ModalBase
{
	public enum Page
	{
		BootNews,	// 起動時のお知らせ
		Help,
		PineInfo,
	}

	public static ModalWebView Instance { get; private set; }

	public Text urlText;
	[SerializeField]
	private Button closeButton;

	// true:閉じるボタンで自分で閉じる false:開いた側がCheck()を見てDestroy()する
	private bool durationFlag = true;
	private int inputEvent = -1;

	/// <param name="query">URLに付けるパラメータ</param>
	public static void Open(Page page, string query, GameObject other = null)
	{
		Instance = ModalBase.Open<ModalWebView>("ModalWebView", other);
		Instance.urlText.text = UrlDefine.Get(UrlDefine.Kind.NONE) + "webview/" + page.ToString().ToLower() + query;
		Instance.closeButton.onClick.AddListener(Instance.TouchClose);
	}

	public void SetDurationFlag(bool flag)
	{
		durationFlag = flag;
	}

	/// <summary>
	/// 入力があったか
	/// </summary>
	public bool Check()
	{
		return inputEvent >= 0;
	}

	/// <summary>
	/// 0:閉じる
	/// </summary>
	public int GetInputEvent()
	{
		return inputEvent;
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	public void TouchClose()
	{
		if (Check()) {
			return;
		}
		inputEvent = 0;
		if (durationFlag) {
			Close();
		} else {
			SoundManager.Instance.playSe(closeSe);
		}
	}

	void OnDestroy()
	{
		if (Instance == this) {
			Instance = null;
		}
	}
}
