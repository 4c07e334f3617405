/*
 * Lets the player choose how many units to send on a dispatch and starts it on the server. The
 * slider's maximum is the dispatch's requirement. The available pool is every open unit with a
 * positive group id, minus the units already out on current dispatches. The slider, the minus
 * button and the plus button all go through SetIndication, which clamps the value and writes it
 * back to the slider. The start touch checks the concurrent-dispatch limit and a nonzero count,
 * asks for confirmation, then posts the request. On success it stores the returned dispatch state
 * and loads the result scene; on failure it shows the error, closes, and calls the failed action.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// 派遣開始.
/// </summary>
public class ModalDispatchStart : ModalBase
{
	/// <summary>派遣セル情報.</summary>
	public DispatchCellInfoView mDispatchCellView;
	/// <summary>報酬.</summary>
	public UnityEngine.UI.Text mReward;
	/// <summary>説明.</summary>
	public UnityEngine.UI.Text mDescription;
	/// <summary>要求値.</summary>
	public UnityEngine.UI.Text mIndication;
	/// <summary>要求値最大数.</summary>
	public UnityEngine.UI.Text mIndicationMax;
	/// <summary>残り要求値.</summary>
	public UnityEngine.UI.Text mRemaining;
	/// <summary>残り要求値最大数.</summary>
	public UnityEngine.UI.Text mRemainingMax;
	/// <summary>報酬アイコン.</summary>
	public UnityEngine.UI.Image mItemIcon;
	/// <summary>キャラアイコン.</summary>
	public UnityEngine.UI.Image mCharaIcon;
	/// <summary>属性アイコン.</summary>
	public UnityEngine.UI.Image mTypeIcon;
	/// <summary>スライダー.</summary>
	public UnityEngine.UI.Slider mSlider;

	/// <summary>派遣リスト.</summary>
	private DispatchCellInfo mInfo;
	/// <summary>アクション.</summary>
	private Action mSuccessAction;
	/// <summary>
	/// Runs after a failed start request, once the error message is dismissed.
	/// </summary>
	private Action mFailedAction;

	/// <summary>現在の要求.</summary>
	private int mNowIndication;
	/// <summary>使用可能な要求値.</summary>
	private int mAllIndicationNow;
	/// <summary>要求値最大.</summary>
	private int mAllIndicationMax;

	/// <summary>タッチフラグ.</summary>
	private bool mbTouch;

	///////////////////////////////////////////////////////
	/// static
	///////////////////////////////////////////////////////

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="info">派遣リスト.</param>
	/// <param name="other">他に開いているモーダル.</param>
	public static void Open(DispatchCellInfo info, Action success = null, Action failed = null, GameObject other = null)
	{
		ModalDispatchStart modal = ModalBase.OpenOnce<ModalDispatchStart>("ModalDispatchStart", other);
		if (modal != null)
		{
			modal.SetData(info, success, failed);
		}
	}

	/// <summary>
	/// データ設定.
	/// </summary>
	/// <param name="info">派遣リスト.</param>
	public void SetData(DispatchCellInfo info, Action success = null, Action failed = null)
	{
		SpriteReferenceSerializer[] spriteReferences = GetComponentsInChildren<SpriteReferenceSerializer>();
		for (int i = 0; i < spriteReferences.Length; ++i)
		{
			spriteReferences[i].BindeSprite();
		}
		mInfo	= info;
		// The value is reset before the maximum is set, so the slider always starts at zero units.
		mSlider.value	= 0;
		mSlider.maxValue	= mInfo.GetIndication();
		mSuccessAction	= success;
		mFailedAction	= failed;

		mAllIndicationMax = GetIndicationMax();
		// Available units are the total minus those in use. For example, 20 open units with 8
		// already dispatched leave 12.
		mAllIndicationNow = mAllIndicationMax - GetUseIndication();

		mDispatchCellView.SetData(info, null, null, null);
		SetViewText();
	}

	/// <summary>
	/// テキスト設定.
	/// </summary>
	private void SetViewText()
	{
		if (null == mInfo)
		{
			return;
		}

		if (null != mReward)
		{
			mReward.text		= mInfo.GetItemText();
		}

		if (null != mDescription)
		{
			mDescription.text	= mInfo.GetDescriptionText();
		}

		SetIndicationText();
		SetItemIcon();
	}//func

	/// <summary>
	/// 要求値テキストを設定.
	/// </summary>
	private void SetIndicationText()
	{
		// The slider is read as the source of truth, so these texts match it whether it was
		// dragged or changed by the buttons.
		int indication	= (int)mSlider.value;

		if( null != mIndication )
		{
			mIndication.text		= string.Format("{0}", indication);
		}
		if( null != mIndicationMax )
		{
			mIndicationMax.text		= string.Format("{0}", (int)mSlider.maxValue);
		}
		if( null != mRemaining )
		{
			// Shows what would be left after this choice. With 12 available and 5 chosen, it shows
			// 7.
			mRemaining.text			= string.Format("{0}", ( mAllIndicationNow - indication));
		}
		if( null != mRemainingMax )
		{
			mRemainingMax.text		= string.Format("{0}", mAllIndicationMax);
		}
	}//func

	/// <summary>
	/// 使用中の要求値を取得.
	/// </summary>
	/// <returns></returns>
	private int GetUseIndication()
	{
		List<DispatchUserNowData.Data>	list	= DispatchUserNowData.GetAll();
		int use	= 0;

		for (int i = 0; i < list.Count; ++i)
		{
			// Adds up the unit counts of every current dispatch; with no dispatches the result is
			// 0.
			use	+= list[i].unit_cnt;
		}

		return use;
	}

	/// <summary>
	/// 要求値最大値を取得.
	/// ※キャラ数をベースにする.
	/// </summary>
	/// <returns></returns>
	private int GetIndicationMax()
	{
		GlobalData gd	= GlobalData.Get();

		// A unit counts only if it is opened and has a group id above zero. The rare list is
		// counted by the same rule and added.
		int countNormal	= gd.unit_data.Count((arg) => gd.UnitOpenFlag(arg.id, arg.kind) && 0 < arg.group_id);
		int countFes	= gd.rare_unit_data.Count((arg) => gd.UnitOpenFlag(arg.id, arg.kind) && 0 < arg.group_id);

		return countNormal + countFes;
	}//func

	/// <summary>
	/// 報酬アイコン設定.
	/// </summary>
	private void SetItemIcon()
	{
		Sprite sprite	= mInfo.GetItemIcon();

		// Character rewards show the character icon with its type icon, and other rewards show the
		// item icon instead.
		if (mInfo.IsKindChara())
		{
			mTypeIcon.gameObject.SetActive(true);
			mTypeIcon.sprite	= mInfo.GetTypeIcon();

			mCharaIcon.sprite	= sprite;

			mItemIcon.gameObject.SetActive(false);
			mCharaIcon.gameObject.SetActive(true);
		}
		else
		{
			mItemIcon.sprite	= sprite;

			mItemIcon.gameObject.SetActive(true);
			mCharaIcon.gameObject.SetActive(false);
		}
	}

	///////////////////////////////////////////////////////
	/// touch
	///////////////////////////////////////////////////////

	/// <summary>
	/// スライダーから指を離した.
	/// </summary>
	public void OnPointerUpSlider()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
	}

	/// <summary>
	/// スライダー変更.
	/// </summary>
	/// <param name="value"></param>
	public void ChangeSlider(float value)
	{
		// The float argument is ignored and the slider's own value is clamped, which keeps
		// mNowIndication in step with drags.
		SetIndication((int)mSlider.value);

		SetIndicationText();
	}

	/// <summary>
	/// 要求値減らす.
	/// </summary>
	public void SubIndication()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		// The step may go out of range first, because SetIndication clamps it right after.
		mNowIndication--;
		SetIndication(mNowIndication);
		SetIndicationText();
	}

	/// <summary>
	/// 要求値増やす.
	/// </summary>
	public void AddIndication()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		mNowIndication++;
		SetIndication(mNowIndication);
		SetIndicationText();
	}

	/// <summary>
	/// 要求値設定.
	/// </summary>
	/// <param name="indication">要求値.</param>
	private void SetIndication(int indication)
	{
		// The clamps form one else-if chain, so only one of them applies. For example, with a
		// slider maximum of 10 and 6 units available, a request for 8 becomes 6.
		if (indication < 0)
		{
			indication	= 0;
		}
		else if (mSlider.maxValue < indication)
		{
			indication	= (int)mSlider.maxValue;
		}
		else if (mAllIndicationNow < indication)
		{
			indication = mAllIndicationNow;
		}
		mNowIndication				= indication;
		// Writing the clamped value back moves the slider handle to match the button steps.
		mSlider.value			= indication;
	}

	/// <summary>
	/// スタートタッチ.
	/// </summary>
	public void TouchDispatchStart()
	{
		GameStrings gs	= GameStrings.GetInstance();

		// At most three dispatches may run at once, and a fourth is refused before any
		// confirmation is shown.
		int nowDispatchLimit = 3;
		// 現在の派遣件数が上限に達している場合は開始できない.
		if (DispatchUserNowData.Length >= nowDispatchLimit)
		{
			ModalMessage.Open(string.Empty, string.Format( gs.GetString("DISPATCH_START_LIMIT_ERROR_MESSAGE"), nowDispatchLimit ));
			return;
		}
		// 要求値が0の場合 はじく.
		if (0 == mNowIndication)
		{
			ModalMessage.Open(string.Empty, gs.GetString("DISPATCH_START_INDICATION_ERROR_MESSAGE"));
			return;
		}

		// スライダー操作無効.
		mSlider.interactable	= false;

		ModalSelectYesNo modal = ModalSelectYesNo.Open(string.Empty, gs.GetString("DISPATCH_START_MESSAGE"));
		
		modal.yesAct	= () =>
		{
			DispatchStart();

			// The confirmation closes right after the request is sent, without waiting for the
			// response.
			modal.CloseAnimation();
		};

		modal.noAct		= () =>
		{
			// Cancelling unlocks the slider so the count can be edited again.
			mSlider.interactable	= true;
			modal.Close();
		};
	}

	/// <summary>
	/// スタートタッチ
	/// </summary>
	public void DispatchStart()
	{
		if (mbTouch)
		{
			return;
		}
		// The flag is not cleared in either callback, so each opened modal sends at most one start
		// request.
		mbTouch	= true;
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("dispatch_list_no", mInfo.GetNo().ToString());
		param.Add("unit_count", mNowIndication.ToString());

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(
			UrlDefine.Get(UrlDefine.Kind.DISPATCH_START),
			param,
			(string txt) => {
				DispatchUserNowData userData = DispatchUserNowData.GetInstance();
				// The response replaces the stored current-dispatch data before the result scene
				// loads.
				userData.LoadFromJson(txt);
				SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("DispatchResult");

			},
			(string txt) => {
				GameStrings gs = GameStrings.GetInstance();
				JSONObject jsonData = new JSONObject(txt);

				JSONObject commentObj = jsonData.GetField("Comment");
				// The server's Comment field is used when present, with quotes and backslashes
				// removed from its JSON text; otherwise a generic retry message is shown.
				string commentString = commentObj == null ? gs.GetString("ERROR_SUGGEST_RETRY_MESSAGE")
				                                          : commentObj.ToString().Replace("\"", "").Replace("\\", "");

				ModalMessage.Open(gs.GetString("ERROR_CONNECTION_TITLE"), commentString, delegate()
				{
					// This modal is closed only after the player dismisses the error, and then the
					// failed action runs.
					base.Close ();
					if (mFailedAction != null)
					{
						mFailedAction();
					}
				});
			});
	}
}
