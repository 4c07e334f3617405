/*
 * Shows and toggles the video recording switch stored in GlobalData.video_switch, which holds 0
 * for off and 1 for on. That value picks the sprite and places the knob, and TouchOnOff flips the
 * setting. A restart saves user data first.
 */
using UnityEngine;

public class ModalEveryPlay : ModalBase {
	public UnityEngine.UI.Image	movieOnOff;
	public Sprite[] OnOffSprites;
	
	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="other">他に開いているモーダル.</param>
	public static void Open(GameObject other = null)
	{
		ModalEveryPlay modal = ModalBase.OpenOnce<ModalEveryPlay>("ModalEveryPlay", other);
		if (modal != null)
		{
			modal.LoadData();
		}
	}
	void LoadData(){
		movieOnOff.sprite = OnOffSprites[GlobalData.Get().video_switch];
		Transform child1 = movieOnOff.transform.GetChild(0);
		// The knob's x is -29 + 58 × switch, so 0 puts it at -29 and 1 puts it at 29.
		child1.GetComponent<RectTransform>().anchoredPosition		= new Vector2(-29 + 58 * GlobalData.Get().video_switch, 0f);
	}
	public void TouchOnOff()
	{
		if (GlobalData.Get().video_switch == 1) {
			GlobalData.Get().video_switch = 0;
			movieOnOff.sprite = OnOffSprites[0];
			Transform child1 = movieOnOff.transform.GetChild(0);
			// Switching slides the knob over 0.5 s instead of jumping, unlike the initial
			// placement in LoadData.
			MyTween tween		= MyTween.Add(child1.gameObject, 0.5f);
			tween.Move2D(new Vector2(-29f, 0f));
		}else{
			GlobalData.Get().video_switch = 1;
			movieOnOff.sprite = OnOffSprites[1];
			Transform child1 = movieOnOff.transform.GetChild(0);
			MyTween tween		= MyTween.Add(child1.gameObject, 0.5f);
			tween.Move2D(new Vector2(29f, 0f));
		}
	}
	public void TouchCommunity()
	{
	}
	
	/// <summary>
	/// リトライタッチ.
	/// </summary>
	public override void GameRestart()
	{
		// Saves user data before the base restart runs, so the toggled switch is stored.
		GlobalData.Get().UserDataSave();
		base.GameRestart();
	}
}
