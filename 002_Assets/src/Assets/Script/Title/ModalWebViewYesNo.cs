using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// はい/いいえ付きのWebページのモーダル。ページは読み込まずURLを表示する
/// </summary>
public class ModalWebViewYesNo : ModalBase
{
	public static ModalWebViewYesNo Instance { get; private set; }

	public Text urlText;
	[SerializeField]
	private Button yesButton;
	[SerializeField]
	private Button noButton;

	public Action yes_action;

	// true:ボタンで自分で閉じる false:開いた側がCheck()を見てDestroy()する
	private bool durationFlag;
	private int inputEvent = -1;

	/// <summary>
	/// 開く。既に開いていればnull
	/// </summary>
	public static ModalWebViewYesNo Open(UrlDefine.Kind kind, bool durationFlag)
	{
		return Setup(ModalBase.OpenOnce<ModalWebViewYesNo>("ModalWebViewYesNo"), UrlDefine.Get(kind), durationFlag);
	}

	protected static T Setup<T>(T modal, string url, bool durationFlag) where T : ModalWebViewYesNo
	{
		if (modal == null) {
			return null;
		}
		Instance = modal;
		modal.urlText.text = url;
		modal.durationFlag = durationFlag;
		modal.yesButton.onClick.AddListener(modal.TouchYes);
		modal.noButton.onClick.AddListener(modal.TouchNo);
		return modal;
	}

	/// <summary>
	/// 入力があったか
	/// </summary>
	public bool Check()
	{
		return inputEvent >= 0;
	}

	/// <summary>
	/// 0:いいえ 1:はい
	/// </summary>
	public int GetInputEvent()
	{
		return inputEvent;
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	public virtual void TouchYes()
	{
		if (Check()) {
			return;
		}
		inputEvent = 1;
		closeSe = SoundManager.SE.BUTTON_OK;
		if (yes_action != null) {
			yes_action();
		}
		Answer();
	}

	public void TouchNo()
	{
		if (Check()) {
			return;
		}
		inputEvent = 0;
		Answer();
	}

	private void Answer()
	{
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
