/*
 * Runs a library screen that shows a series' characters on a battle background. SetView loads the
 * background and BGM, creates or reuses SeriesUnit objects, and shows only the units the player
 * has opened. Buttons cycle through backgrounds with a slide tween, cycle BGM tracks, and send
 * whistle, attack or damage motions to active units. Attack and damage set flags that block other
 * actions until a delayed coroutine clears them. Each frame Update re-sorts units by screen
 * position to fix their draw order and advances the whistle cooldown. TouchBack hides the view and
 * clears units and caches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SeriesView : MonoBehaviour {

	public Button whistleButton;			// ホイッスルボタン.
	public Image backImage;					// 背景画像.
	public GameObject seriesUnit;			// シリーズキャラクタ.
	public Transform unitsParent;			// シリーズキャラクタの親.
	public Text bgmTitle;					// BGMのタイトル.
	public Image nextBackImage;				// 次の背景画像.
	public Animator parentsBom;				// 親爆弾.

	[SerializeField]
	private BattleBgAdjuster bg_adjuster_;
	[SerializeField]
	private BattleBgAdjuster bg_adjuster_next_;

	private int bgmIndex = 0;				// BGMのインデックス.
	private int backImgIndex = 0;			// 背景画像のインデックス.
	private const float whistleWaitTime = 1.5f;	// ホイッスルのウェイト時間.
	private float whistleTimer = 0f;		// ホイッスルのウェイトタイマー.

	private bool mTouchAttack = false;		// アクション（攻撃）ボタンフラグ.
	private bool mTouchDamage = false;		// アクション（ダメージ）ボタンフラグ.

	private MyTween bgTween = null;
	private List<SeriesUnit> seriesUnits = new List<SeriesUnit>();
	private List<int> sortIndex = new List<int>();	// 表示順.

	public List<SeriesUnit> SeriesUnits {
		get { return seriesUnits; }
	}

	public void SetView(int seriesID) {
		var seriesData = SeriesData.GetData(seriesID);
		if (seriesData.Equals(null) || seriesData.seriesUnits.Equals(string.Empty)) {
			return;
		}
		
		var bgImageFilename = seriesData.seriesBGImageName;
		var backImgSp = SpriteManager.GetSprite(SpriteManager.Atlas.BattleBG, "battle_bg_" + bgImageFilename, bgImageFilename);
		// Stored so TouchBGImgChange cycles on from the current background.
		backImgIndex = BattleBackImages.GetIndex(bgImageFilename);
		SetView(backImgSp, seriesData.bgmID, seriesData.GetUnitsArray());
	}

	public void SetView (Sprite imgSp, int bgmId, SeriesData.UnitData[] unitDatas) {
		backImage.sprite = imgSp;
		// This local is the BgmData record; its id becomes the field index.
		var bgmIndex = BgmData.GetByBgmID(bgmId);
		this.bgmIndex = bgmIndex.id;
		// SetBGM looks up the track from the field bgmIndex, so the field is assigned first.
		SetBGM(this.bgmIndex);

		bg_adjuster_.Adjust(Vector2.zero);

		for (int i = 0; i < unitDatas.Length; ++i) {
			// The 1-based entries match the "unit_N" names below, and Update compares against
			// them; TouchBack clears the list.
			sortIndex.Add(i + 1);
			// Existing units are reused, and a new one is created only when this series has more
			// units than the pool.
			if (seriesUnits.Count <= i) {
				var unit = Instantiate(seriesUnit);
				if (unit == null) {
					// Returning here skips the flag reset at the end.
					return;
				}
				unit.transform.SetParent(unitsParent);
				unit.transform.localScale = Vector3.one;
				var unitComponent = unit.GetComponent<SeriesUnit>();
				seriesUnits.Add(unitComponent);
			}
			var su = seriesUnits[i];
			var unitData = unitDatas[i];
			su.gameObject.name = "unit_" + (i + 1);
			// Locked units stay in the pool but are hidden.
			if (!GlobalData.Get().UnitOpenFlag(unitData.unit_id, unitData.kind)) {
				if (seriesUnits.Count > i) {
					su.gameObject.SetActive(false);
				}
			} else {
				var data = GlobalData.Get().GetUnitData(unitData.unit_id, unitData.kind);
				su.Initialize(data.id, data.kind, data.group_id, unitData.pos);
				if (!su.gameObject.activeSelf) {
					su.gameObject.SetActive(true);
				}
			}
		}
		mTouchAttack = false;
		mTouchDamage = false;
	}

	// ユニット全員の移動のオンオフ
	public void SetPauseUnitAll (bool isPause) {
		// Ignored while an attack or damage action is running.
		if (touchedActionButton()) {
			return;
		}
		foreach (SeriesUnit su in seriesUnits) {
			if (su.gameObject.activeSelf) {
				su.isPause = isPause;
			}
		}
	}

	// ホイッスル.
	public void Whistle() {
		if (touchedActionButton()) {
			return;
		}
		// ボタン連打防止（押下直後では実行不可に）.
		if (whistleTimer < whistleWaitTime) {
			return;
		}
		SoundManager.Instance.playSe(SoundManager.SE.WHISTLE);	// 音.
		foreach (SeriesUnit su in seriesUnits) {
			if (su.gameObject.activeSelf) {
				su.Whistle();
			}
		}
		// Resetting the timer starts a new 1.5 second cooldown.
		whistleTimer = 0f;		// 現在の押下経過時間.
		// ミッション回数更新
		GlobalData.Get ().mission_user_local_data.AddCount(MissionTypeData.eMissionType.PLAY_WHISTLE);
	}

	// 戻る.
	public void TouchBack() {
		gameObject.SetActive(false);
		// シリーズキャラクタのクリア.
		foreach (SeriesUnit su in seriesUnits) {
			if (!su.gameObject.activeSelf) {
				continue;
			}
			su.Clear();
		}
		// Emptied so the next SetView rebuilds the order from 1.
		sortIndex.Clear();
		// キャッシュのクリア.
		SpriteLoader.ClearSprite();
		SoundManager.Instance.ClearPoolAudioClip();
		// 音.
		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
		// ライブラリのBGMに戻す.
		SoundManager.Instance.playBgm(SoundManager.BGM.MAIN, 0.0f);
		Resources.UnloadUnusedAssets();

		var obj = GameObject.Find("StoryButtonMenu");
		if (obj != null && obj.activeSelf) {
			obj.SetActive(false);
		}
	}

	// 背景画像を変更する.
	public void TouchBGImgChange() {
		// Ignored while the slide tween runs; OnFinish sets bgTween back to null.
		if (bgTween != null) {
			return;
		}

		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
		// Wraps to the first background after the last.
		backImgIndex++;
		if (backImgIndex >= BattleBackImages.Length) {
			backImgIndex = 0;
		}
		var bgName = BattleBackImages.GetData(backImgIndex).name;
		nextBackImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.BattleBG, "battle_bg_" + bgName, bgName);

		// The next image starts off-screen at x -1136 and the tween slides it to 0.
		bg_adjuster_next_.Adjust(new Vector2(-1136, 0));

		bgTween = MyTween.Add(nextBackImage.gameObject, 0.5f, 0.0f)
			.Move2D(Vector2.zero);
		Invoke("BackImageSet", 0.6f);
		// When done, the main background takes the new sprite and the next image goes back to its
		// off-screen start.
		bgTween.OnFinish = () => {
			backImage.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.BattleBG, "battle_bg_" + bgName, bgName);
			bg_adjuster_.Adjust(Vector2.zero);
			nextBackImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1136, 0);
			bgTween = null;
			SpriteLoader.ClearSprite();
			Resources.UnloadUnusedAssets();
		};
	}

	// BGMを変更する.
	public void TouchBGMChange() {

		SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
		// Wraps to the first track after the last.
		bgmIndex++;
		if (bgmIndex >= BgmData.Length) {
			bgmIndex = 0;
		}
		SetBGM(bgmIndex);
	}

	// BGMを設定する.
	private void SetBGM(int index) {
		// BGM設定.
		var data = BgmData.GetData(bgmIndex);
		bgmTitle.text = data.name;
		var bgmObj = bgmTitle.gameObject;
		bgmObj.SetActive(true);
		bgmObj.GetComponent<CanvasRenderer>().SetAlpha(1f);
		// The title is shown fully opaque, then fades out and is deactivated when the tween ends.
		MyTween tween = MyTween.Add(bgmObj, 0.5f, 4.5f).FadeOut();
		tween.OnFinish = () => {
			bgmObj.SetActive(false);
		};
		SoundManager.Instance.playBgm(data.bgm_id, 0.0f);
		SoundManager.Instance.ClearPoolAudioClip();
		Resources.UnloadUnusedAssets();
	}

	// アタックアクション.
	public void TouchAllAttack() {
		if (touchedActionButton()) {
			return;
		}

		// ボタン連打防止.
		mTouchAttack = true;
		// ok stays true when no unit is active. A false from any unit stops the loop and clears
		// the flag at once, though earlier units may already be moving.
		var ok = true;
		foreach (SeriesUnit su in seriesUnits) {
			if (su.gameObject.activeSelf) {
				ok = su.MotionAttack();
				if (!ok) {
					break;
				}
			}
		}
		if (ok) {
			SoundManager.Instance.playSe(SoundManager.SE.BUTTON_OK);
			StartCoroutine(DelayMethod(2f, () => {
				mTouchAttack = false;
			}));
		} else {
			mTouchAttack = false;
		}
	}

	// ダメージアクション.
	public void TouchAllDamage() {
		if (touchedActionButton()) {
			return;
		}

		// ボタン連打防止.
		mTouchDamage = true;
		var ok = true;
		foreach (SeriesUnit su in seriesUnits) {
			if (su.gameObject.activeSelf) {
				ok = su.MotionDamage();
				if (!ok) {
					break;
				}
			}
		}
		if (ok) {
			SoundManager.Instance.playSe(SoundManager.SE.BATTLE_BOM_CUTIN);
			SoundManager.Instance.playSe(SoundManager.SE.BATTLE_BOM_EFFECT, 2.0f);
			parentsBom.Play("ParentsBom");
			// The flag stays set for 4.3 seconds, blocking other actions while the effect plays.
			StartCoroutine(DelayMethod(4.3f, () => {
				mTouchDamage = false;
			}));
		}
	}

	/// <summary>
	/// True while either action is still pending.
	/// </summary>
	public virtual bool touchedActionButton() {
		return mTouchAttack || mTouchDamage;
	}

	// ディレイ処理.
	private IEnumerator DelayMethod (float waitTime, Action action) {
		yield return new WaitForSeconds(waitTime);
		action();
	}

	void Update() {
		// Orders by y descending, then x descending, then unitID ascending. With a.y 10 and b.y 20
		// the result is 1000, so a sorts after b. Differences under 0.005 round to 0 and fall
		// through to the next key.
		seriesUnits.Sort((a, b) => {
			var order = Mathf.RoundToInt(
				((b.GetComponent<RectTransform>().anchoredPosition.y - a.GetComponent<RectTransform>().anchoredPosition.y) * 100));
			if (order == 0) {
				order = Mathf.RoundToInt(((b.GetComponent<RectTransform>().anchoredPosition.x - a.GetComponent<RectTransform>().anchoredPosition.x) * 100));
			}
			if (order == 0) {
				order = a.unitID - b.unitID;
			}
			return order;
		});
		for (int i = 0; i < seriesUnits.Count; ++i) {
			if (!seriesUnits[i].gameObject.activeSelf || sortIndex.Count <= i) {
				continue;
			}
			// Reads N back from the "unit_N" name. When it differs from the recorded entry at i,
			// the unit moves to sibling index i, so units later in the sort are drawn on top.
			var unitNo = int.Parse(seriesUnits[i].gameObject.name.Replace("unit_", string.Empty));
			if (unitNo != sortIndex[i]) {
				sortIndex[i] = unitNo;
				seriesUnits[i].transform.SetSiblingIndex(i);
			}
		}
		// The timer stops growing once it reaches the cooldown.
		if (whistleTimer < whistleWaitTime) {
			whistleTimer += Time.deltaTime;
		}
	}
}
