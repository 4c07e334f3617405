using UnityEngine;

// バトルのオートモード (出撃セルはオート中は手で出せない)
public class AutoModeManager : MonoBehaviour {
	public GameObject autoModeText;		// 「オート中」の表示

	public bool IsAuto { get; private set; }

	void Start () {
		// ステージ選択で覚えたオートボタンの状態で始める
		IsAuto = GlobalData.Get().getAutoButtonRememberFlag();
	}

	// オート中であることを一時表示する
	public void DispAutoModeText() {
		autoModeText.SetActive(true);
		MyTween.Add(autoModeText, 0.2f, 1).FadeOut();
	}
}
