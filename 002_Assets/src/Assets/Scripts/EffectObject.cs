/*
 * F6Effect relays an animation end to an optional callback. GameEndEffect plays the battle result.
 * EffectStart resets both words, picks win or lose art, and schedules Word1Animation and then
 * Word2Animation through Invoke. During game end with a nonzero result, Update cycles the flash,
 * starts a looping pulse once the second word's entrance tween stops, and spawns falling coins
 * every interval seconds.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using GameDataEnum;

public class F6Effect : MonoBehaviour{
	public delegate void BomCutInAnimeEnd();
	public BomCutInAnimeEnd bomAnimeEnd;

	public void BomAnimeEnd() {
		// Does nothing when no callback is set.
		if (bomAnimeEnd != null) {
			bomAnimeEnd.Invoke ();
		}
	}
}



/// <summary>ゲームエンドエフェクト
/// </summary>
public class GameEndEffect : MonoBehaviour {
	public RectTransform back;
	public GameObject coinObj;
	public Image flash;
	public float interval = 0.1f;
	public GameObject loseBack;
	public GameObject word1;
	public GameObject word2;

	private float		time;
	private float		flashTimer = 0;
	private int			flashCounter = 0;
	
	//出現の終わりにつかむ用
	private MyTween word2Tween;

	/// <summary>ゲーム終了演出を開始する
	/// </summary>
	/// <returns>終了までに必要な時間を返す</returns>
	public float EffectStart() {
		Init ();
		string textName = string.Empty; //WIN or LOSE
		float wait = 0;
		// Only a result of 1 uses the win art and flash. Any other value moves the lose backdrop
		// to y 370, tweens it toward zero, and delays the words by 1 second.
		if (GlobalData.Get().game_result_flag == 1) {
			loseBack.SetActive(false);
			textName = "win";
			flash.gameObject.SetActive(true);
		} else {
			textName = "lose";
			loseBack.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 370);
			loseBack.SetActive(true);
			MyTween.Add (loseBack, 1, 0, MyTween.Loop.ONCE).Move2D (Vector2.zero);
			wait = 1;
		}
		
		word1.GetComponent<Image> ().sprite
			= SpriteManager.GetSprite(SpriteManager.Atlas.BattleEffect, textName + "_text_01");
		word2.GetComponent<Image> ().sprite
			= SpriteManager.GetSprite(SpriteManager.Atlas.BattleEffect, textName + "_text_02");
		
		this.Invoke ("Word1Animation", wait);
		
		// A win returns 0.5 and a loss returns 1.5.
		return wait + 0.5f;
	}
	
	// アニメーション開始前、変数類の初期化を行う
	private void Init() {
		// Removes leftover tweens, including the ping-pong loops Update adds, and restores the
		// offsets and scale so a repeated EffectStart starts from the same pose.
		MyTween tweener = word1.GetComponent<MyTween> ();
		if (tweener != null) {
			Destroy(tweener);
		}
		tweener = word2.GetComponent<MyTween> ();
		if (tweener != null) {
			Destroy(tweener);
		}
		RectTransform rect = word1.transform as RectTransform;
		rect.anchoredPosition = new Vector2 (20, 0);
		rect.localScale = Vector3.one;
		rect = word2.transform as RectTransform;
		rect.anchoredPosition = new Vector2 (-20, 0);
		rect.localScale = Vector3.one;
	}
	
	private void Word1Animation() {
		Vector3 tempTrans = word1.transform.localScale;
		// Each word starts at twice its current scale and tweens back to it.
		word1.transform.localScale = tempTrans * 2;
		word1.SetActive (true);
		MyTween.Add (word1, 0.2f, 0, MyTween.Loop.ONCE).Scale (tempTrans);

		this.Invoke ("Word2Animation", 0.3f);
	}
	
	private void Word2Animation() {
		Vector3 tempTrans = word2.transform.localScale;
		word2.transform.localScale = tempTrans * 2;
		word2.SetActive (true);
		word2Tween = MyTween.Add (word2, 0.2f, 0, MyTween.Loop.ONCE).Scale (tempTrans);
	}
	
	void Update() {
		//エフェクトOFFの場合はスルー
		if (GlobalData.Get ().effect_switch == 0)
			return;

		// Runs for any nonzero result, using unscaled frame time. The flash cycles through
		// light_01 to light_05, one frame every 0.1 seconds.
		if (GlobalData.Get ().gameEndFlag && GlobalData.Get ().game_result_flag != 0) {
			//点滅エフェクト
			flashTimer += Time.deltaTime;
			if (flashTimer > 0.1f) {
				flashTimer = 0;
				flashCounter++;
				flash.sprite = SpriteManager.GetSprite
					(SpriteManager.Atlas.BattleEffect, "light_" + flashCounter.ToString("D2"));
				flash.SetNativeSize ();
				if (flashCounter >= 5) {
					flashCounter = 0;
				}
			}
			
			//フレーム効果
			//出現のラグが終わったら、expandアニメーション起動
			if (word2Tween != null) {
				// Clearing the reference makes the pulse tweens be added only once.
				if (!word2Tween.enabled) {
					word2Tween = null;
					MyTween.Add(word1, 0.5f, 0, MyTween.Loop.PING_PONG_LOOP).Scale(Vector3.one * 1.5f);
					MyTween.Add(word2, 0.5f, 0, MyTween.Loop.PING_PONG_LOOP).Scale(Vector3.one * 1.5f);
				}
			}
			
			
			//コインエフェクト
			time += Time.deltaTime;
			if (time > interval) {
				time = 0;
				CreateCoinEffect ();
			}
		}
	}
	
	// コイン画像を生成して、下に流すように
	private void CreateCoinEffect() {
		// Coin scale is 0.3 to 1, and x is random across the screen width. The coin starts 128 up
		// with a bottom-left pivot, and CoinEffect then moves it down and destroys it below the
		// screen.
		float random = UnityEngine.Random.Range (0.3f, 1f);
		//座標
		float widthRandom = UnityEngine.Random.Range (0f,  Screen.width);
		GameObject coin = Instantiate(AssetManager.instance.GetAssetFromBundle<GameObject>("Prefabs/Battle/CoinEffect")) as GameObject;
		coin.transform.SetParent (back);
		coin.transform.localScale = Vector3.one * random;
		coin.GetComponent<RectTransform> ().pivot = Vector2.zero;
		coin.GetComponent<RectTransform> ().anchoredPosition = new Vector2(widthRandom, 128);
	}
	
	public void HideWords() {
		word1.SetActive (false);
		word2.SetActive (false);
	}
	
}
