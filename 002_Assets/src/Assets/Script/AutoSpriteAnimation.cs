/*
 * Plays a frame-by-frame sprite animation on a UI Image on the same GameObject. SetData or
 * SetDataOnce stores the frames, the per-frame durations and an idle sprite, and leaves the
 * animation stopped. StartAnimation then runs Update through a two-state cycle: show a frame, wait
 * out its interval, move to the next frame. A looping animation wraps back to the first frame,
 * while a one-shot animation runs its end callback and destroys its own GameObject. CreateHeart
 * builds such a one-shot effect entirely from code.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 自動アニメーション
/// </summary>
public class AutoSpriteAnimation : MonoBehaviour
{
	//=========================================
	// メンバ変数
	//=========================================
	private Image mImage = null;		// アニメーションさせるインスタンス
	/// <summary>
	/// Shown whenever the animation is stopped, including right after SetData.
	/// </summary>
	private Sprite mStopSprite = null;	// アニメーションしてないときのスプライト

	private Sprite[] mAnimSprites = null;	// アニメーションさせるスプライトの配列
	private float[] mIntervals = null;		// １枚ごとのインターバル
	private float mTimer = 0;				// 経過時間
	private int mStep = 0;		// Spriteの番数
	/// <summary>
	/// Number of playable frames, the shorter of the sprite and interval arrays, so no frame reads
	/// past either array; with 11 sprites and 8 intervals only the first 8 frames play.
	/// </summary>
	private int mStepLimit = 0;	// Spriteの限界値
	/// <summary>
	/// 0 means frame mStep must be shown this Update and 1 means its interval is running; any other
	/// value makes Update do nothing.
	/// </summary>
	private int mState = -1;		// アニメーションの状態（-1は停止になり、StopSpriteを渡すのが基本）
	private bool mbSetNativeSize = false;		// サイズを最大にするか否か

	private bool mbLoop = true;	// ループするかどうか

	// アニメーション完了時コールバック
	private System.Action mEndCallback = null;

	//=========================================
	// 1回だけの処理を呼ぶアニメーション
	//=========================================
	public void SetDataOnce(Sprite sprite, Sprite[] sprites, float[] intervals, bool isSetNativeSize = false, System.Action endCallback = null)
	{
		// Set before SetData because SetData never touches the callback, so a callback stored here
		// also stays in place for a later SetData call.
		mEndCallback = endCallback;
		SetData(sprite, sprites, intervals, isSetNativeSize, false);
	}

	//=========================================
	// アニメーションするデータをセットする関数
	//=========================================
	public void SetData(Sprite sprite, Sprite[] sprites, float[] intervals, bool isSetNativeSize = false, bool isLoop = true)
	{
		mTimer = 0;
		mStep = 0;

		mStepLimit = sprites.Length;

		// リミットを小さい方にしとく
		if (mStepLimit > intervals.Length)
			mStepLimit = intervals.Length;

		// Reuses an Image already on this object or adds one, so the component also works on a
		// bare GameObject.
		mImage = gameObject.GetComponent<Image>();
		if (mImage == null)
		{
			mImage = gameObject.AddComponent<Image>();
		}

		mStopSprite = sprite;

		mAnimSprites = sprites;
		mIntervals = intervals;
		mbSetNativeSize = isSetNativeSize;

		mbLoop = isLoop;

		// Leaves the new data idle on the stop sprite; nothing plays until StartAnimation is
		// called.
		StopAnimation();
	}

	/// <summary>
	/// アニメーション開始
	/// </summary>
	public void StartAnimation()
	{
		mTimer = 0;
		mStep = 0;
		mState = 0;

		// Shows the first frame at once; Update sets it again on its next call while in state 0.
		SetSprite(mAnimSprites[mStep]);
	}

	/// <summary>
	/// アニメーションストップ
	/// </summary>
	public void StopAnimation()
	{
		mTimer = 0;
		mStep = 0;
		mState = -1;
		SetSprite(mStopSprite);
	}

	// アニメーション自己削除処理
	private void DestroyAnimation()
	{
		if (mEndCallback != null)
		{
			mEndCallback();
		}

		// The callback runs first, while this object still exists.
		Destroy(gameObject);
	}


	/// <summary>
	/// 毎フレーム処理
	/// </summary>
	private void Update()
	{
		// null は処理しない
		if (mImage == null)
			return;
		
		// 状態によりアニメーション処理を切り分ける
		switch (mState)
		{
		// 最初
		case 0:
			// スプライトを切り替え
			SetSprite(mAnimSprites[mStep]);

			// インターバル近辺へ
			mState ++;
			// Showing a frame uses one whole Update without adding deltaTime, so the interval only
			// starts counting on the next Update and each frame stays up for at least its
			// interval.
			break;

		// インターバル中
		case 1:
			// 経過時間を更新
			mTimer += Time.deltaTime;
			
			// 経過時間がインターバルを超えていたら
			if (mTimer >= mIntervals[mStep])
			{
				// 経過時間をリセット
				mTimer = 0;

				// 状態をスプライト切り替え近辺へ戻す
				mState = 0;

				// スプライトの番数を更新
				mStep ++;

				// 限界値を超えていたら
				if (mStep >= mStepLimit)
				{
					// ループするなら
					if (mbLoop)
					{
						// スプライトの番数をリセット
						mStep = 0;
					}
					else
					{
						// しないなら破棄
						DestroyAnimation();
					}
				}
			}
			// In a looping run mStep wraps to 0, so with 3 frames the order is 0, 1, 2, 0, 1 and
			// so on.
			break;
		}
	}


	/// <summary>
	/// スプライトを切り替えるための関数
	/// </summary>
	/// <param name="sp">Sp.</param>
	private void SetSprite(Sprite sp)
	{
		mImage.sprite = sp;
		if (mbSetNativeSize)
		{
			// SetNativeSize resizes the RectTransform to the sprite's pixel size, so frames of
			// different sizes change the on-screen size.
			mImage.SetNativeSize();
		}
	}


	// オープニングのハートのエフェクト
	public static void CreateHeart(Transform parent, Vector2 pos, System.Action endCallback = null)
	{
		GameObject obj = new GameObject("Heart");

		// オブジェクトを作る処理
		RectTransform rect = obj.AddComponent<RectTransform>();
		rect.SetParent(parent);
		// A pivot of (0.5, 0) makes pos the bottom centre of the effect.
		rect.pivot = new Vector2(0.5f, 0.0f);
		rect.anchoredPosition = pos;
		rect.localScale = Vector3.one;
	
		// The idle sprite is the first frame, which SetData shows until StartAnimation runs right
		// after.
		Sprite sp = SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_01", "/heart_effect");

		Sprite[] sprites = new Sprite[]
		{
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_01", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_02", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_03", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_04", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_05", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_06", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_07", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_08", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_09", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_10", "/heart_effect"),
			SpriteManager.GetSprite (SpriteManager.Atlas.CommonEffect, "heart_ef_11", "/heart_effect"),
		};

		// One interval per sprite, so all 11 frames play; each lasts at least 0.05 s, giving at
		// least 0.55 s before endCallback runs and the object destroys itself.
		float[] intervals = new float[]
		{
			0.05f, 0.05f, 0.05f, 0.05f, 0.05f, 0.05f, 0.05f, 0.05f, 0.05f, 0.05f, 0.05f,
		};

		AutoSpriteAnimation anim = obj.AddComponent<AutoSpriteAnimation>();
		// SetDataOnce turns looping off, so the effect removes itself and the caller only gets the
		// callback.
		anim.SetDataOnce(sp, sprites, intervals, true, endCallback);
		anim.StartAnimation ();	// アニメーションスタート
	}
}
