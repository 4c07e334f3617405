/*
 * One row of the present list. Layout fills the row's fields from the list view's data getter for
 * its Index, or from the SentPresentList singleton when no getter is set; LoadData then draws the
 * icon, type icon, name×count, date and shortened comment. The receive button either forwards
 * Index to the list's callback or, with no callback, receives the present by its list number and
 * destroys the row.
 */
using UnityEngine;
using Rides;
using UnityEngine.UI;

/// <summary>
/// 贈りものリストのセル.
/// </summary>
public class PresentCell : ScrollViewCell
{
	/// <summary>
	/// ユーザーから送られてきたアイテム画像(プレハブから割り当てる)
	/// </summary>
	public Image Icon;

	/// <summary>
	/// 送る用の文章(プレハブから割り当てる)
	/// </summary>
	public Text Description;

	/// <summary>
	/// ユーザーから送られてきた個数の表示(プレハブから割り当てる)
	/// </summary>
	public Text NumLabel;

	/// <summary>
	/// ユーザーから送られてきたキャラアイコン
	/// </summary>
	[SerializeField]
	Image CharaIcon = null;

	/// <summary>
	/// 属性アイコン
	/// </summary>
	[SerializeField]
	Image TypeIcon = null;

	/// <summary>
	/// 日付テキスト
	/// </summary>
	[SerializeField]
	private Text text_date_ = null;

	/// <summary>
	/// ボタン
	/// </summary>
	[SerializeField]
	private GameObject object_receive_button_ = null;

	/// <summary>
	/// スプライトホルダー
	/// </summary>
	[SerializeField]
	SpriteReferenceSerializer spr_ref_serializer_ = null;

	/// <summary>
	/// どういったアイテムか
	/// </summary>
	ItemData.Kind mItemKind=ItemData.Kind.Item;

	/// <summary>
	/// キャラの場合のユニットid
	/// </summary>
	int mUnitId=0;

	/// <summary>
	/// アイテムの個数
	/// </summary>
	int mValue=0;

	/// <summary>
	/// 送られてきたアイテムのリスト上の数字
	/// </summary>
	int mListNumber = -1;

	/// <summary>
	/// 送られてきたコメント
	/// </summary>
	string mComment = string.Empty;

	/// <summary>
	/// 送られてきた日付
	/// </summary>
	string mDate = string.Empty;

	/// <summary>
	/// 送られてきたカテゴリ
	/// </summary>
	int mCategory = 0;

	/// <summary>
	/// データを取り出すデリゲート
	/// </summary>
	private System.Func<int, SentPresentList.SentPresentData> func_get_present_data_;
	public System.Func<int, SentPresentList.SentPresentData> FunctionGetPresentData { set { func_get_present_data_ = value; } }

	/// <summary>
	/// ボタンが押されたときのデリゲート
	/// </summary>
	private System.Action<int> callback_onclick_;
	public System.Action<int> CallbackOnClick { set { callback_onclick_ = value; } }

	//データのセット
	public void SetData(int iListNumber)
	{
		mListNumber = iListNumber;
		// Only this path records mListNumber, which the fallback in OnClickButton uses to receive
		// the present.
		SentPresentList.SentPresentData data = SentPresentList.GetInstance().GetSentPresentData(mListNumber);
		mItemKind = data.Kind;
		mUnitId = data.UnitId;
		mValue = data.Value;
		mComment = data.Text;
		mDate = data.Date;
		mCategory = data.Category;
		LoadData();
	}

	public override void Setup()
	{
		if (null != spr_ref_serializer_)
		{
			spr_ref_serializer_.BindeSprite();
		}
	}

	public override void Layout()
	{
		if (null != func_get_present_data_)
		{
			var data = func_get_present_data_(Index);
			mItemKind = data.Kind;
			mUnitId = data.UnitId;
			mValue = data.Value;
			mComment = data.Text;
			mDate = data.Date;
			mCategory = data.Category;
			LoadData();
		} else
		{
			SetData(Index);
		}
	}

	public void SetReceiveButtonState(bool state)
	{
		object_receive_button_.SetActive(state);
	}

	/// <summary>
	/// データの読み込み
	/// </summary>
	void LoadData()
	{
		// A category above zero overrides the kind, so category-based presents and legacy kinds
		// share the same name and sprite lookups.
		int kind = (mCategory > 0) ? mCategory : (int)mItemKind;
		string name = ItemData.GetName(kind, mUnitId);
		Sprite sprite = ItemData.GetDetailSprite(kind, mUnitId);

		// Characters use CharaIcon plus the attack type icon, while other items use Icon and hide
		// the type icon, so the two main icons are never enabled together.
		if (ItemData.IsChara(kind))
		{
			CharaIcon.sprite = sprite;
			Icon.enabled = false;
			CharaIcon.enabled = true;
			TypeIcon.gameObject.SetActive(true);
			TypeIcon.sprite = ItemData.GetAttackTypeSprite(kind, mUnitId);
		} else
		{
			TypeIcon.gameObject.SetActive(false);
			Icon.sprite = sprite;
			Icon.enabled = true;
			CharaIcon.enabled = false;
		}

		NumLabel.text = name + "×" + mValue.ToString();

		// Double quotes are stripped from the date text as received.
		text_date_.text = mDate.Replace("\"", string.Empty);

		string shortText = mComment.Replace("\\", string.Empty);
		// Backslashes are removed first, then anything longer than 20 characters is cut: a
		// 25-character comment shows its first 20 characters and an ellipsis.
		if (20 < shortText.Length)
		{
			shortText = shortText.Substring(0, 20) + "…";
		}
		Description.text = shortText;
	}

	/// <summary>
	/// 受け取るボタンを押した
	/// </summary>
	public void OnClickButton()
	{
		// 閉じるアニメーション中は処理しない
		if (GameObject.Find("ModalPresentBox").GetComponent<ModalPresentBox>().closeAnimationNow)
		{
			return;
		}

		// コールバックが設定されていればコールバックに回す
		if(null != callback_onclick_)
		{
			// The callback receives the view Index, not mListNumber.
			callback_onclick_(Index);
			return;
		}

		//贈り物を受け取る
		SentPresentList.GetInstance().SentPresent(mListNumber, true);

		//受け取ったのでCellは削除
		Destroy(gameObject);
	}
}
