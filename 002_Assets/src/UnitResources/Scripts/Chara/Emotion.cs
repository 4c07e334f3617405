/*
 * Shows timed emotion icons over a character. WaitGameTimeObject is a per-frame timer whose length
 * is scaled by the global game speed, and its state can be saved to and restored from JSON.
 * Emotion uses it to hide an icon: SetEmotion and SetCharaEmotion load a sprite and start the
 * timer. Update then polls the timer each frame, and when it runs out a half-second fade starts
 * and the object is deactivated once the fade ends. SetEmotionContinue shows an icon without
 * starting the timer.
 */
using UnityEngine;

using UnityEngine.UI;

public class WaitGameTimeObject 
{

	public float timer; //< 経過カウンター
	public float waitingTime; //< 待機させたい時間(秒単位)	

	public void startTime(float _waitingTime)
	{
		timer = 0f;
		// The stored length is the requested seconds times game_speed, so 2 s at game_speed 1.5
		// becomes 3.
		waitingTime = _waitingTime * GlobalData.Get().game_speed;
	}

	public bool checkWaitTime() {
		// Adds the frame time on each call, so it must be called once per frame. The result stays
		// true after expiry until reset or startTime.
		timer += Time.deltaTime;

		if(timer > waitingTime) {
			return true;
		}
		return false;
	}

	public void reset()
	{
		timer = 0f;
	}

	public float getWaitTime()
	{
		// This goes negative once the timer has passed waitingTime.
		return waitingTime - timer;
	}
	//現在の時間の取得
	public JSONObject getInterruptData()
	{
		JSONObject data = new JSONObject();
		// These keys must match the ones read back in setInterruptData.
		data.AddField("ti",this.timer);
		data.AddField("wt",this.waitingTime);
		return data;
	}
	//再開時に時間設定
	public void setInterruptData(JSONObject s)
	{
		this.timer = float.Parse(s.GetField("ti").print());
		this.waitingTime = float.Parse(s.GetField("wt").print());
	}
}

	public class Emotion : MonoBehaviour {

		public enum eType : int {

			GOOD			= 1,		//良い
			HEART			= 2,		//ハート
			SUN				= 3,		//太陽
			SILENT			= 4,		//沈黙
			MONEY			= 5,		//お金
			ODEN			= 6,		//おでん
			STEAM			= 7,		//湯気
			ANGER			= 8,		//怒り
			FIST			= 9,		//拳
			EXCLAMATION		= 10,		//ビックリ(!)
			BAD				= 11,		//ｲﾔ
			SWEAT			= 12,		//汗
			SWEATING		= 13,		//汗だく
			SKULL			= 14,		//ドクロ
			BROKEN_HEART	= 15,		//割れたハート
			QUESTION		= 16,		//クエスチョン(?)
			GOOD_2			= 17,		//良い
			EXCLAMATION_2	= 18,		//ビックリ(!)
			BAD_2			= 19,		//ｲﾔ
			HEART_2			= 20,		//ハート
			ODEN_2			= 21,		//おでん
			HEART_3			= 22,		//ハート

			Chara1 = 50,		//キャラID1
		};


		public Image emotionSprite;

		private bool isEmotion = false;
		private WaitGameTimeObject emotionTime = new WaitGameTimeObject();
		
		// Update is called once per frame
		void Update () {
			UpdateEmotion();
		}

		void UpdateEmotion() {
			if(isEmotion == false) {
				return;
			}

			// The icon is hidden only through this path, by fading it and then deactivating it.
			if(emotionTime.checkWaitTime() == true) {

				MyTween tween = MyTween.Add(this.gameObject, 0.5f, 0f, MyTween.Loop.ONCE).FadeOut(null);		

				tween.OnFinish = () => {
					gameObject.SetActive ( false );
                };

				isEmotion = false;
			}
		}

		public void SetEmotion(Emotion.eType type, float dispTime) {
			isEmotion = true;
			// Any MyTween left from an earlier fade is destroyed before the new icon is shown.
			if(GetComponent<MyTween>()) {
				Destroy(gameObject.GetComponent<MyTween> ());
				gameObject.SetActive ( false );
			}

			emotionTime.startTime(dispTime);

			// The sprite name is the type number padded to two digits, e.g. SWEAT (12) gives
			// "emo_12".
			emotionSprite.sprite = SpriteManager.GetSprite(
				SpriteManager.Atlas.None,
				"emo_"+((int)type).ToString("D2"),
				"emotion"
			);

			// Restores full opacity before the icon is shown again.
			emotionSprite.color = Color.white;
			gameObject.SetActive(true);
		}

		public void SetEmotionContinue(Emotion.eType type) {
			if(GetComponent<MyTween>()) {
				Destroy(gameObject.GetComponent<MyTween> ());
				gameObject.SetActive ( false );
			}


			emotionSprite.sprite = SpriteManager.GetSprite(
				SpriteManager.Atlas.None,
				"emo_"+((int)type).ToString("D2"),
				"emotion"
			);

			emotionSprite.color = Color.white;
			gameObject.SetActive(true);
		}

		public void SetCharaEmotion(Emotion.eType type, float dispTime, int group_id) {
			// Only types at or above Chara1 are accepted. For example, Chara1 with group_id 7
			// loads "emo_50_007".
			if((int)type < (int)Emotion.eType.Chara1) {
				return;
			}

			isEmotion = true;
			emotionTime.startTime(dispTime);
			
			emotionSprite.sprite = SpriteManager.GetSprite(
										SpriteManager.Atlas.None,
				"emo_" + ((int)type).ToString("D2") + "_"+ group_id.ToString("D3"),
				"emotion"
			);

			emotionSprite.color = Color.white;
			gameObject.SetActive(true);
		}

		public void Clear() {
			isEmotion = false;
			emotionTime.reset();
			gameObject.SetActive ( false );
		}
	}
