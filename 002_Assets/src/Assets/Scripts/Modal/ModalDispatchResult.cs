/*
 * Shows the outcome of a finished dispatch and its reward. Open builds the modal, and SetData
 * fills the static texts and plays a random reaction voice. After the open animation,
 * FinishOpenAnimation starts staggered count-up coroutines for the base, bonus and total amounts.
 * It records each coroutine and its final text, so a touch on OK before the button is enabled can
 * stop them all and jump to the end values. Once the button is enabled, the first OK touch runs
 * the stored action a single time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 派遣結果.
/// </summary>
public class ModalDispatchResult : ModalBase
{
	/// <summary>数値演出時間.</summary>
	private const float NUMBER_SCALE_DURATION = 0.2f;
	/// <summary>数値スケールサイズ.</summary>
	private const float NUMBER_SCALE_SIZE = 1.5f;

	/// <summary>派遣セル情報.</summary>
	public DispatchCellInfoView mDispatchCellView;
	/// <summary>結果.</summary>
	public UnityEngine.UI.Text mResult;
	/// <summary>報酬.</summary>
	public UnityEngine.UI.Text mReward;
	/// <summary>ボーナス.</summary>
	public UnityEngine.UI.Text mRewardBonus;
	/// <summary>合計.</summary>
	public UnityEngine.UI.Text mRewardTotal;
	/// <summary>ボーナスタイトル.</summary>
	public UnityEngine.UI.Text mRewardBonusTitle;
	/// <summary>ボーナスオブジェクト.</summary>
	public GameObject mRewardBonusObject;

	/// <summary>派遣リスト.</summary>
	private DispatchCellInfo mInfo;
	/// <summary>アクション.</summary>
	private Action mAction;
	/// <summary>タッチフラグ.</summary>
	private bool mbTouch;

	/// <summary>ボタン有効フラグ.</summary>
	private bool mbEnableButton;

	/// <summary>スキップ情報.</summary>
	private List<EffectSkipInfo> mListSkipInfo = new List<EffectSkipInfo>();
	/// <summary>
	/// Holds each count-up enumerator started in FinishOpenAnimation, so SkipRoutine can stop those
	/// exact instances with StopCoroutine.
	/// </summary>
	private List<IEnumerator> mListCoroutine = new List<IEnumerator>();

	/// <summary>
	/// エフェクトスキップ情報.
	/// </summary>
	private class EffectSkipInfo
	{
		/// <summary>対象テキスト.</summary>
		private UnityEngine.UI.Text	text_;
		/// <summary>値.</summary>
		private string value_	= string.Empty;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="text">対象Textコンポーネント.</param>
		/// <param name="value">設定する値.</param>
		public EffectSkipInfo(UnityEngine.UI.Text text, string value)
		{
			// Keeps the target text and its final formatted string, so a skip can write the end
			// state without recomputing it.
			text_	= text;
			value_	= value;
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		private EffectSkipInfo()
		{
		}

		/// <summary>対象Text.</summary>
		public UnityEngine.UI.Text TargetText
		{
			get
			{
				return text_;
			}
		}

		/// <summary>
		/// 値をアタッチ.
		/// </summary>
		public void AttachTextValue()
		{
			// Writes the final value directly, with no count-up.
			text_.text	= value_;
		}
	}//class

	/// <summary>
	/// The group id is padded to two digits and the voice id to three, so group 3 and voice 7 give
	/// "Sounds/voice/03/007".
	/// </summary>
	private static readonly string FORMAT_SOUND_FILE_NAME = "Sounds/voice/{0:00}/{1:000}";

	///////////////////////////////////////////////////////
	/// static
	///////////////////////////////////////////////////////

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="info">派遣リスト.</param>
	/// <param name="other">他に開いているモーダル.</param>
	public static void Open(DispatchCellInfo info, Action action, GameObject other = null)
	{
		// OpenOnce can return null, so data and action are only set on a modal that was actually
		// opened.
		ModalDispatchResult modal = ModalBase.OpenOnce<ModalDispatchResult>("ModalDispatchResult", other);
		if (modal != null)
		{
			modal.SetData(info);
			// Runs when OK is touched after the animation has finished.
			modal.mAction = action;
		}
	}

	/// <summary>
	/// 派遣リスト情報を設定.
	/// </summary>
	/// <param name="info">派遣リスト.</param>
	public void SetData(DispatchCellInfo info)
	{
		SpriteReferenceSerializer[] spriteReferences = GetComponentsInChildren<SpriteReferenceSerializer>();
		for (int i = 0; i < spriteReferences.Length; ++i)
		{
			// Sprites are bound before any view code assigns images from them.
			spriteReferences[i].BindeSprite();
		}
		mInfo	= info;
		mDispatchCellView.SetData(info, null, null, null);
		// The text setup reads the global dispatch result, not the passed info, except for its
		// null check.
		SetViewText();

		//ボイス
		int[][] id = new int[][]{
			new int[]{ 45, 102, 159, 216, 273, 332},
			new int[]{ 48, 104, 162, 219, 276, 335 }};
		DispatchResultData.Data dispatchResult = DispatchResultData.Get();
		int reactionArrayType;
		// Success and great share the first row of voice ids; every other result uses the second
		// row.
		if( dispatchResult.IsSuccess() || dispatchResult.IsGreat() )
		{
			reactionArrayType = 0;
		}
		else
		{
			reactionArrayType = 1;
		}
		// The integer overload of Random.Range excludes its upper bound, so the index is 0 to
		// Length - 1.
		int voiceId = UnityEngine.Random.Range(0, id[reactionArrayType].Length);
		Voices.Data voiceData = Voices.Get( id[reactionArrayType][voiceId] );
		string SoundPath = string.Format( FORMAT_SOUND_FILE_NAME, voiceData.GroupId, voiceData.VoiceId );
		SingletonMonoBehaviour<SoundManager>.Instance.playVoice( voiceData.Id, SoundPath );
	}

	/// <summary>
	/// テキスト設定.
	/// </summary>
	private void SetViewText()
	{
		// With no info the texts keep their prefab values, but the voice in SetData still plays.
		if (null == mInfo)
		{
			return;
		}

		GameStrings gs	= GameStrings.GetInstance();

		DispatchResultData.Data result	= DispatchResultData.Get();

		// 結果種別.
		if (null != mResult)
		{
			string resultType;
			// Success is checked before great. Anything that is not success, great or failure
			// falls through to the worst text.
			if (result.IsSuccess())
			{
				resultType	= gs.GetString("DISPATCH_RESULT_SUCCESS_TEXT");
			}
			else if (result.IsGreat())
			{
				resultType	= gs.GetString("DISPATCH_RESULT_GREAT_TEXT");
			}
			else if (result.IsFailure() )
			{
				resultType	= gs.GetString("DISPATCH_RESULT_FAILURE_TEXT");
			}
			else
			{
				resultType	= gs.GetString("DISPATCH_RESULT_WORST_TEXT");
			}

			mResult.text	= gs.GetString("DISPATCH_RESULT_TEXT") + resultType;
		}

		string name	= ItemData.GetNameByCategory( result.base_item_category, 0 );
		int rewardNum	= result.base_amount;
		int rewardBonus	= result.amount;

		// リセット.
		if (null != mReward)
		{
			// The reward and total are cleared here so they stay empty until their count-ups start
			// after the open animation.
			mReward.text		= string.Empty;
		}
		if (null != mRewardTotal)
		{
			mRewardTotal.text	= string.Empty;
		}

		// 成功種別で表示切り替え.
		if (false == result.IsSuccess())
		{
			// On a non-success result the bonus row stays visible. Its value starts empty, and its
			// title reads as a bonus for great and as a penalty for the other results.
			if( null != mRewardBonus)
			{
				mRewardBonus.text = string.Empty;
			}
			if (null != mRewardBonusTitle)
			{
				mRewardBonusTitle.text = result.IsGreat() ? gs.GetString("DISPATCH_RESULT_BONUS_TEXT") : gs.GetString("DISPATCH_RESULT_PENALTY_TEXT");
			}
		}
		else
		{
			// 非表示.
			if (null != mRewardBonusObject)
			{
				// On plain success the whole bonus row is hidden, although the bonus count-up
				// still writes to its hidden text.
				mRewardBonusObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// オープンアニメーション終了
	/// </summary>
	public override void FinishOpenAnimation()
	{
		base.FinishOpenAnimation();

		DispatchResultData.Data result	= DispatchResultData.Get();

		// リザルトを取得.
		string name	= ItemData.GetNameByCategory( result.base_item_category, 0 );
		int rewardNum	= result.base_amount;
		int rewardTotal	= result.amount;
		// The bonus is derived rather than read. For example, base 100 and total 150 give 50,
		// while base 100 and total 80 give -20.
		int rewardBonus	= rewardTotal - rewardNum;

		// 演出間隔
		float between	= 1f;

		float delayTime	= 0f;
		IEnumerator routine	= null;

		// "#,0" adds group separators, so 1500 shows as "1,500" followed by the item name.
		string format	= "{0:#,0} " + name;

		// 報酬
		routine	= CountupRoutine(mReward, format, rewardNum, between, delayTime);
		mListCoroutine.Add(routine);
		StartCoroutine(routine);

		// A counted amount pushes the next start one second later and is added to the skip list.
		// For base 100 and bonus 50, the reward starts at 0 s, the bonus at 1 s and the total at 2
		// s, and the button enables at 3 s.
		if (0 <= rewardNum)
		{
			delayTime	+= between;
			mListSkipInfo.Add(new EffectSkipInfo(mReward, string.Format(format, rewardNum)));
		}

		// ボーナス.
		routine	= CountupRoutine(mRewardBonus, format, rewardBonus, between, delayTime);
		mListCoroutine.Add(routine);
		StartCoroutine(routine);

		// A zero bonus adds no delay and no skip entry, so the total then starts at the same
		// moment as the bonus.
		if (rewardBonus != 0)
		{
			delayTime	+= between;
			mListSkipInfo.Add(new EffectSkipInfo(mRewardBonus, string.Format(format, rewardBonus)));
		}

		// 合計.
		routine	= CountupRoutine(mRewardTotal, format, rewardTotal, between, delayTime);
		mListCoroutine.Add(routine);
		StartCoroutine(routine);

		if (0 <= rewardTotal)
		{
			delayTime	+= between;
			mListSkipInfo.Add(new EffectSkipInfo(mRewardTotal, string.Format(format, rewardTotal)));
		}

		// ボタン有効化.
		StartCoroutine(EnableButtonRoutine(delayTime));
	}

	/// <summary>
	/// カウントアップルーチン.
	/// </summary>
	/// <param name="targetText">対象Text.</param>
	/// <param name="format">文字フォーマット.</param>
	/// <param name="number">最終値.</param>
	/// <param name="duration">秒速.</param>
	/// <param name="delayTime">演出ディレイ時間</param>
	/// <returns>コルーチン</returns>
	private IEnumerator CountupRoutine(UnityEngine.UI.Text targetText, string format, int number, float duration, float delayTime)
	{
		// The delay staggers this amount behind the earlier ones.
		yield return new WaitForSeconds(delayTime);

		// ボーナスで0が入ってくる場合もあるので
		// 0の場合はカウントアップさせずダイレクトで設定する.
		if (number != 0)
		{
			float startTime	= Time.time;
			while (true)
			{
				float nowTime = Time.time;
				// The loop ends as soon as the full duration has passed, and the exact value is
				// then written below.
				if (duration <= nowTime - startTime)
				{
					break;
				}

				float rate	= Mathf.Min((nowTime - startTime) / duration, 1.0f);
				// The shown value grows linearly and is floored. For number 150 and duration 1 s,
				// it shows 75 at 0.5 s.
				targetText.text	= string.Format(format, Mathf.FloorToInt(number * rate));

				// Updates at most once per frame.
				yield return new WaitForEndOfFrame();
			}
		}

		// 数値セット.
		targetText.text	= string.Format(format, number);

		// スケールアニメーション.
		MyTween.Add(targetText.gameObject, NUMBER_SCALE_DURATION, 0f, MyTween.Loop.PING_PONG_ONCE).Scale(Vector3.one * NUMBER_SCALE_SIZE);
	}//func

	/// <summary>
	/// スキップ実行ルーチン.
	/// </summary>
	/// <returns></returns>
	private IEnumerator SkipRoutine()
	{
		// エフェクトコルーチン停止.
		foreach(IEnumerator coroutine in mListCoroutine)
		{
			// Each coroutine is stopped by the same enumerator instance that StartCoroutine was
			// given.
			StopCoroutine(coroutine);
		}
		// 値をセットする
		foreach(EffectSkipInfo info in mListSkipInfo)
		{
			info.AttachTextValue();

			MyTween	tween	= info.TargetText.gameObject.GetComponent<MyTween>();
			if (null != tween)
			{
				// Any running scale tween is removed so it cannot fight the reset scale set below.
				Destroy(tween);
			}
		}

		// Destroy in Unity is deferred to the end of the frame, so the scale is reset and a new
		// tween added only after the old tween is gone.
		yield return new WaitForEndOfFrame();

		// エフェクトカード
		foreach(EffectSkipInfo info in mListSkipInfo)
		{
			// A tween may have left the text mid-scale, so the scale is restored before the fresh
			// pulse.
			info.TargetText.transform.localScale	= Vector3.one;
			MyTween.Add(info.TargetText.gameObject, NUMBER_SCALE_DURATION, 0f, MyTween.Loop.PING_PONG_ONCE).Scale(Vector3.one * NUMBER_SCALE_SIZE);
		}

		// From here the next OK touch runs the action instead of skipping again.
		mbEnableButton	= true;
	}

	/// <summary>
	/// ボタン有効化ルーチン.
	/// </summary>
	/// <param name="delayTime">ディレイ時間.</param>
	/// <returns></returns>
	private IEnumerator EnableButtonRoutine(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		mbEnableButton	= true;
	}

	///////////////////////////////////////////////////////
	/// touch
	///////////////////////////////////////////////////////

	/// <summary>
	/// OKタッチ.
	/// </summary>
	public void TouchOK()
	{
		// The button sound plays on every touch, including skips and repeated touches.
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		if (false == mbEnableButton)
		{
			// A touch during the count-up only skips the animation and does not close the modal.
			StartCoroutine(SkipRoutine());
			return;
		}

		if (mbTouch)
		{
			return;
		}
		// The flag is never cleared, so the action runs at most once for each opened modal.
		mbTouch	= true;

		if (null != mAction)
		{
			mAction();
		}
	}
}//class
