/*
 * Runs the lobby present box modal: it fetches counts and one page of presents or receive history
 * from the server, shows them in two list views with page buttons, and claims presents one at a
 * time or all at once. Every server call follows the same path: a Request method posts through
 * APIConnector, a CallbackSucceeded_ method parses the JSON into PresentInfo objects, and
 * delegater_ (set to this instance in Start) hands them to the matching interface callback. That
 * callback stores the data and clears an is_requesting_ flag. Coroutines poll those flags each
 * frame to sequence the count, page and receive requests behind a loading overlay.
 * is_history_mode_ decides which page counter, sorted index list and list view the shared helpers
 * use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Receives parsed server results; ModalPresentBox implements it and routes its own parse methods
/// through it, so these callbacks are where the request flags are cleared.
/// </summary>
public interface IModalPresentBoxConnection
{
	void Callback_RequestGetPresentCount(int present_count, int history_count
		, int present_max_count, int history_max_count);
	void Callback_RequestGetPresentData(List<ModalPresentBox.PresentInfo> list_present);
	void Callback_RequestReceivePresent(List<ModalPresentBox.PresentInfo> list_result);
	void Callback_RequestGetHistoryData(List<ModalPresentBox.PresentInfo> list_history);
}

public class ModalPresentBox : ModalBaseWithCallback, IModalPresentBoxConnection
{
	static readonly string FORMAT_PRESENT_COUNT = "プレゼント数：{0}/{1}";
	static readonly string FORMAT_PAGE_COUNT = "{0}/{1}";
	static readonly string FORMAT_WARNING_PRESENT = "注意：{0}件、又は入手日から30日を超えた場合に削除されます";
	static readonly string FORMAT_WARNING_HISTORY = "注意：履歴は{0}件、又は取得から30日を超えた場合に削除されます";
	static readonly string FORMAT_CELL_DATE_PRESENT = "入手日：{0}";
	static readonly string FORMAT_CELL_DATE_HISTORY = "取得日：{0}";

	/// <summary>
	/// Pages are numbered from 1, and ChangePage clamps requests to this lower bound.
	/// </summary>
	static readonly int MINIMAM_PAGE_INDEX_NUMBER = 1;

	/// <summary>
	/// Page size, sent as the limit on page requests and used as the divisor in GetMaxPage.
	/// </summary>
	static readonly int CELL_COUNT_IN_ONE_PAGE = 10;
	/// <summary>
	/// Fallback caps, used only when the count response lacks the matching max keys.
	/// </summary>
	static readonly int PRESENT_MAX_COUNT = 200;
	static readonly int HISTORY_MAX_COUNT = 100;
	/// <summary>
	/// Subtracted from server item types below 1000 before they are cast to ItemData.Kind, so type
	/// 3 becomes Kind value 2.
	/// </summary>
	static readonly int ITEMDATA_KIND_BIAS = 1;

	[SerializeField]
	GameObject prefab_page_cell_;

	[SerializeField]
	ScrollRect scroll_page_view_root_;

	[SerializeField]
	GameObject group_present_;

	[SerializeField]
	GameObject group_history_;

	[SerializeField]
	GameObject group_page_;

	[SerializeField]
	PresentBoxListView present_list_view_;

	[SerializeField]
	PresentBoxListView history_list_view_;

	[SerializeField]
	Text text_present_count_;

	[SerializeField]
	Text text_page_count_;

	[SerializeField]
	Text text_warning_present_;

	[SerializeField]
	Text text_warning_history_;

	[SerializeField]
	Button button_page_left_;

	[SerializeField]
	Button button_page_right_;

	[SerializeField]
	Button button_receive_all_;

	[SerializeField]
	GameObject object_nothing_display_preset_;

	[SerializeField]
	GameObject object_nothing_display_history_;

	[SerializeField]
	GameObject prefab_now_connectiong_;

	/// <summary>
	/// Instantiated in Start under this modal's parent rather than under this object, so OnDestroy
	/// destroys it separately.
	/// </summary>
	GameObject object_now_loading_;

	[SerializeField]
	UnityEngine.UI.Image image_presentbox_title;

	[SerializeField]
	UnityEngine.UI.Image image_nothing_present;

    [SerializeField]
    UnityEngine.UI.Image image_history_btn;

    [SerializeField]
    UnityEngine.UI.Image image_history_title;

    [SerializeField]
    UnityEngine.UI.Image image_nothing_history;

    /// <summary>
    /// Filled from the count request; GetMaxPage derives the page totals from present_count_ and
    /// history_count_.
    /// </summary>
    int present_count_ = 0;
	int present_max_count_ = 0;
	int history_count_ = 0;
	int history_max_count_ = 0;

	/// <summary>
	/// Positions into the last fetched page, always 0..n-1 in arrival order; list views and claim
	/// code reach the page data through these.
	/// </summary>
	List<int> list_sorted_present_;
	List<int> list_sorted_history_;

	/// <summary>
	/// Stay -1 until Start sets both to 1; each mode keeps its own page, so switching tabs returns
	/// to the page last shown there.
	/// </summary>
	int current_present_page_ = -1;
	int current_history_page_ = -1;

	bool is_history_mode_ = false;
	/// <summary>
	/// True at start and after every receive, so the next switch to the history tab refetches
	/// instead of reusing list_history_info_.
	/// </summary>
	bool is_dirty_history_ = false;

	/// <summary>
	/// History rows are kept locally, while present rows live in SentPresentList;
	/// list_present_info_ keeps the raw page for cap checks, and list_request_receive_ holds the
	/// positions being claimed.
	/// </summary>
	List<SentPresentList.SentPresentData> list_history_info_;
	List<PresentInfo> list_present_info_;
	List<int> list_request_receive_;

	/// <summary>
	/// Each flag is set true just before its request and cleared only by the matching interface
	/// callback; the coroutines wait on them frame by frame.
	/// </summary>
	bool is_requesting_count_ = false;
	bool is_requesting_info_ = false;
	bool is_requesting_receive_ = false;
	bool is_requesting_history_ = false;

	/// <summary>
	/// is_waiting_effect_ is cleared by CallbackClosedGetPresent. is_waiting_receive_connect_
	/// blocks a second claim until the receive routine finishes. is_received_ decides whether
	/// close_action runs on close.
	/// </summary>
	bool is_waiting_effect_ = false;
	bool is_waiting_receive_connect_ = false;
    bool is_received_ = false;

	IModalPresentBoxConnection delegater_;

	System.Action close_action = null;

    /// <summary>
    /// Compared with the server's present count; a mismatch sets is_received_.
    /// </summary>
    int badgeNum = 0;

    /// <summary>
    /// Holds one server entry and has only getters. Types below 1000 use the Kind constructor,
    /// which leaves ItemCategory at 0. Types of 1000 and above use the category constructor, which
    /// leaves Kind at its default. The cap checks read ItemCategory.
    /// </summary>
    public class PresentInfo
	{
		private long id_;
		private ItemData.Kind kind_;
		private int item_type_;
		private int item_category_;
		private int unit_id_;
		private int amout_;
		private string description_ = string.Empty;
		private string date_ = string.Empty;
		private int type_;
		private int value_;
		private int user_oden_;


		public PresentInfo(long id, ItemData.Kind kind, int unit_id, int amout, string description, string date
			, int type = 0, int val = 0, int oden = 0)
		{
			id_ = id;
			kind_ = kind;
			unit_id_ = unit_id;
			amout_ = amout;
			description_ = description;
			date_ = date;
			type_ = type;
			value_ = val;
			user_oden_ = oden;
		}

		public PresentInfo(long id, int category, int unit_id, int amout, string description, string date
		   , int type = 0, int val = 0, int oden = 0)
		{
			id_ = id;
			item_category_ = category;
			unit_id_ = unit_id;
			amout_ = amout;
			description_ = description;
			date_ = date;
			type_ = type;
			value_ = val;
			user_oden_ = oden;
		}

		private PresentInfo() { }

		public long Id
		{
			get { return id_; }
		}

		public ItemData.Kind Kind
		{
			get { return kind_; }
		}

		public int ItemType
		{
			get { return item_type_; }
		}

		public int ItemCategory
		{
			get { return item_category_; }
		}

		public int UnitId
		{
			get { return unit_id_; }
		}

		public int Amout
		{
			get { return amout_; }
		}

		public string Description
		{
			get { return description_; }
		}

		public string Date
		{
			get { return date_; }
		}

		public int Type
		{
			get { return type_; }
		}

		public int Value
		{
			get { return value_; }
		}

		public int UserOden
		{
			get { return user_oden_; }
		}
	}

	/// <summary>
	/// OpenOnce can return null, and then nothing is configured; otherwise the close action and
	/// badge count are stored and the sprites are loaded from the map/present path.
	/// </summary>
	public static void Open(int badgeNum, System.Action closeAction = null, GameObject iOther = null)
	{
		ModalPresentBox p = ModalBase.OpenOnce<ModalPresentBox>("ModalPresentBox", iOther);
		if (p != null)
		{
			p.close_action = closeAction;
            p.badgeNum = badgeNum;
            p.SetupImages();
        }
	}

    void SetupImages()
    {
        image_presentbox_title.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "present_title", "map/present");
        image_nothing_present.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "present_under", "map/present");
        button_receive_all_.gameObject.GetComponent<UnityEngine.UI.Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "present_bundle_bt", "map/present");
        image_history_btn.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "present_history_bt", "map/present");
        image_history_title.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "present_history_title", "map/present");
        image_nothing_history.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "present_under", "map/present");
    }

    /// <summary>
    /// Taps during the close animation are ignored. is_received_ and the sound are set before the
    /// double-tap guard, so even a blocked tap marks the box as received for close_action.
    /// </summary>
    public void OnClickReceiveAtOnce()
	{
		if (this.closeAnimationNow)
		{
			return;
		}

        is_received_ = true;

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		if (is_waiting_receive_connect_)
		{
			return;
		}
		is_waiting_receive_connect_ = true;

		// The claim list is built by walking the current page in sorted order with a running total
		// per currency or item. Any present that would push the player's holdings over its cap is
		// skipped.
		list_request_receive_.Clear();

		List<long> list_id = new List<long>();

		List<int> current_sort_list = this.GetSortList();
		int sort_list_count = current_sort_list.Count;

		Dictionary<int, int> item_number_temp = new Dictionary<int, int>();
		// Creates one zeroed running total per item category, keyed 1001 through 1000 +
		// ITEM_NUMBER; with ITEM_NUMBER 5 the keys are 1001 to 1005.
		for (int item_index = 1001; item_index < 1000 + GlobalData.Get().ITEM_NUMBER + 1; item_index++)
		{
			item_number_temp.Add(item_index, 0);
		}
		int money_val = 0;
		int store_coin_val = 0;
		int user_oden = 0;
		Dictionary<int, int> event_point_temp = new Dictionary<int, int>();

		// Holds the string key of the last currency or event cap that was hit; item cap hits leave
		// it unchanged. It fills the dialog when nothing can be claimed.
		string reason_word = GameStrings.GetInstance().GetString("ITEM");
		for (int i = 0; i < sort_list_count; i++)
		{
			int unsort_index = current_sort_list[i];
			PresentInfo info = list_present_info_[unsort_index];

			if (ItemData.IsMoney(info.ItemCategory))
			{
				// The amount joins the running total before the check and stays there when the
				// present is skipped. With money 900, cap 1000 and presents of 50, 80 and 10, the
				// totals are 950 (kept), 1030 (skipped) and 1040 (also skipped).
				money_val += info.Amout;
				if ((GlobalData.Get().money + money_val) > GlobalData.Get().MONEY_MAX)
				{
					reason_word = GameStrings.GetInstance().GetString("ITEM_06");
					continue;
				}
			}
			else if (ItemData.IsStoreCoin(info.ItemCategory))
			{
				store_coin_val += info.Amout;
				if ((GlobalData.Get().getStoreCoin() + store_coin_val) > GlobalData.Get().STORE_COIN_MAX)
				{
					reason_word = GameStrings.GetInstance().GetString("ITEM_07");
					continue;
				}
			}
			else if (ItemData.IsOden(info.ItemCategory))
			{
				user_oden += info.Amout;
				if ((GlobalData.Get().getOden() + user_oden) > GlobalData.Get().ODEN_MAX)
				{
					reason_word = GameStrings.GetInstance().GetString("ITEM_08");
					continue;
				}
			}
			else if (ItemData.IsItem(info.ItemCategory))
			{
				int item_number_index = info.ItemCategory;
				item_number_temp[item_number_index] += info.Amout;

				if ((GlobalData.Get().use_item_have_number[item_number_index] + item_number_temp[item_number_index]) > GlobalData.Get().ITEM_HAVE_MAX)
				{
					continue;
				}
			}
			else if (ItemData.IsEventPoint(info.ItemCategory))
			{
				// Totals are kept per event category. The player's holding is stored in
				// event_point under the category minus 5000; a missing entry is first created at 0
				// on the shared GlobalData, then compared.
				if (event_point_temp.ContainsKey(info.ItemCategory))
				{
					event_point_temp[info.ItemCategory] += info.Amout;
				}
				else
				{
					event_point_temp.Add(info.ItemCategory, info.Amout);
				}

				if (!GlobalData.Get().event_point.ContainsKey(info.ItemCategory - 5000))
				{
					GlobalData.Get().event_point.Add(info.ItemCategory - 5000, 0);
				}

				if ((GlobalData.Get().event_point[info.ItemCategory - 5000] + event_point_temp[info.ItemCategory]) > GlobalData.Get().EVENT_POINT_MAX)
				{
					reason_word = GameStrings.GetInstance().GetString("ITEM_5000");
					continue;
				}
			}

			// Server ids go into the request, and page positions go to list_request_receive_ so
			// they can be marked after the claim succeeds.
			list_id.Add(info.Id);
			list_request_receive_.Add(unsort_index);
		}

		// Nothing fit under its cap, so the limit dialog is shown and the guard is released so the
		// player can try again.
		if (list_id.Count == 0)
		{
			// ダイアログ
			ModalMessage.Open(GameStrings.GetInstance().GetString("LIMIT_PRESENT_TITLE"),
				GameStrings.GetInstance().GetString("LIMIT_PRESENT_MESSAGE", reason_word));

			is_waiting_receive_connect_ = false;
			return;
		}

		StartCoroutine(ReceivePresentRoutine(list_id));
	}

	/// <summary>
	/// Switches back to the cached present page without refetching it.
	/// </summary>
	public void OnClickShowPresentBox()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		group_present_.SetActive(true);
		group_history_.SetActive(false);
		is_history_mode_ = false;
		RefleshPageCountText(GetCurrentPage(), GetMaxPage());
	}

	public void OnClickShowHistory()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		group_present_.SetActive(false);
		group_history_.SetActive(true);
		is_history_mode_ = true;
		// Stale history is fetched with the overlay; otherwise only the counters and buttons are
		// refreshed from cached rows.
		if (is_dirty_history_)
		{
			button_page_left_.interactable = false;
			button_page_right_.interactable = false;
			StartCoroutine(ChangePageRoutine(true));
		}
		else
		{
			RefleshPageCountText(GetCurrentPage(), GetMaxPage());
		}
	}

	/// <summary>
	/// ChangePage clamps the target, so on page 1 this does nothing.
	/// </summary>
	public void OnClickLeftPage()
	{
		ChangePage(GetCurrentPage() - 1);
	}

	public void OnClickRightPage()
	{
		ChangePage(GetCurrentPage() + 1);
	}

	/// <summary>
	/// Fills the active view with positions 0..n-1, one per sorted entry; GetPresentDataInfo later
	/// maps each position back through the sorted list.
	/// </summary>
	void BuildListIndex()
	{
		PresentBoxListView view = GetActiveListView();

		view.ListItemIndex.Clear();

		List<int> current_sort_list = this.GetSortList();
		int sort_list_count = current_sort_list.Count;

		for (int i = 0; i < sort_list_count; i++)
		{
			view.ListItemIndex.Add(i);
		}
	}

	/// <summary>
	/// Returns the index unchanged: each fetch returns only the current page, so view positions
	/// already index that page's data.
	/// </summary>
	int GetNowPageIndex(int index)
	{
		return index;
	}

	/// <summary>
	/// The lists are created and the view callbacks wired before the first fetch, because those
	/// callbacks index into the lists.
	/// </summary>
	void Start()
	{
		list_sorted_present_ = new List<int>();
		list_sorted_history_ = new List<int>();

		list_request_receive_ = new List<int>();


		present_list_view_.FunctionGetPresentData = GetPresentDataInfo;
		present_list_view_.CallbackOnClick = CallbackOnclickPresent;
		present_list_view_.Setup();

		history_list_view_.FunctionGetPresentData = GetPresentDataInfo;
		history_list_view_.CallbackOnClick = CallbackOnclickPresent;
		history_list_view_.Setup();
		history_list_view_.SetButtonEnableState(false);


		// Placed under the parent as the last sibling, so the overlay draws above the modal.
		object_now_loading_ = Instantiate(prefab_now_connectiong_) as GameObject;
		object_now_loading_.transform.SetParent(this.transform.parent, false);
		object_now_loading_.transform.SetAsLastSibling();
		object_now_loading_.SetActive(false);

		list_history_info_ = new List<SentPresentList.SentPresentData>();

		current_present_page_ = MINIMAM_PAGE_INDEX_NUMBER;
		current_history_page_ = MINIMAM_PAGE_INDEX_NUMBER;

		SetupConnection(this);
		button_page_left_.interactable = false;
		button_page_right_.interactable = false;
		group_page_.SetActive(false);
		group_history_.SetActive(false);
		// Marks history as stale, so the first switch to the history tab fetches it.
		is_dirty_history_ = true;

		is_waiting_receive_connect_ = false;

		StartCoroutine(SetupPresentBoxRoutine());
	}

	void OnDestroy()
	{
		if (null != object_now_loading_)
		{
			Destroy(object_now_loading_);
			object_now_loading_ = null;
		}
	}


	/// <summary>
	/// Counts are fetched first because the page totals depend on them. The routine then clamps the
	/// page, fills the texts and page cells, and loads the page. It manages the overlay itself, so
	/// ChangePageRoutine is told not to.
	/// </summary>
	IEnumerator SetupPresentBoxRoutine()
	{
		ShowNowLoading();

		is_requesting_count_ = true;
		RequestGetPresentCount();
		// After a fixed 0.25 s wait, the loop polls until Callback_RequestGetPresentCount clears
		// the flag.
		yield return new WaitForSeconds(0.25f);

		while (is_requesting_count_)
		{
			yield return new WaitForEndOfFrame();
		}

		int max_page = GetMaxPage();
		// Counts can shrink after a claim. Going from 21 to 9 presents drops the max page from 3
		// to 1, so page 3 becomes page 1.
		if (GetCurrentPage() > max_page)
		{
			SetCurrentPage(max_page);
		}

		RefleshPresentCountText();
		RefleshPageCountText(GetCurrentPage(), max_page);
		RefleshWarningPresentText();
		RefleshWarningHistoryText();
		CreatePage();

		yield return StartCoroutine(ChangePageRoutine(false));

		HideNowLoading();
	}

	/// <summary>
	/// Requests the current page of the active mode; both mode callbacks clear is_requesting_info_.
	/// Passing false lets a caller that already shows the overlay keep control of it.
	/// </summary>
	IEnumerator ChangePageRoutine(bool is_managed_loading)
	{
		if (is_managed_loading)
		{
			ShowNowLoading();
		}

		is_requesting_info_ = true;
		if (is_history_mode_)
		{
			RequestGetHistory(current_history_page_, CELL_COUNT_IN_ONE_PAGE);
		}
		else
		{
			RequestGetPresentBoxInfo(current_present_page_, CELL_COUNT_IN_ONE_PAGE);
		}
		yield return new WaitForSeconds(0.25f);

		while (is_requesting_info_)
		{
			yield return new WaitForEndOfFrame();
		}

		BuildListIndex();

		GetActiveListView().Refresh();

		RefleshPageCountText(GetCurrentPage(), GetMaxPage());

		if (is_managed_loading)
		{
			HideNowLoading();
		}
	}

	/// <summary>
	/// Steps in order: send the claim, mark the claimed positions in SentPresentList, show
	/// ModalPresentBoxGet until its close callback fires, then rerun the full setup to reload
	/// counts and the page. is_waiting_receive_connect_ is cleared only at the end, so taps during
	/// the whole sequence are ignored.
	/// </summary>
	IEnumerator ReceivePresentRoutine(List<long> list_receive)
	{
		ShowNowLoading();

		is_requesting_receive_ = true;
		RequestReceivePresent(list_receive);
		yield return new WaitForSeconds(2.25f);

		while (is_requesting_receive_)
		{
			yield return new WaitForEndOfFrame();
		}

		// These positions refer to the page the claim list was built from; the setup that follows
		// replaces that page.
		foreach (int sorted_index in list_request_receive_)
		{
			SentPresentList.GetInstance().SentPresent(sorted_index, true);
		}

		is_waiting_effect_ = true;
		ModalPresentBoxGet.OpenWithCallback(null, CallbackClosedGetPresent);

		while (is_waiting_effect_)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return StartCoroutine(SetupPresentBoxRoutine());
		is_waiting_receive_connect_ = false;
		HideNowLoading();
	}

	/// <summary>
	/// Passed to ModalPresentBoxGet as its close callback, which lets ReceivePresentRoutine
	/// continue past its wait loop.
	/// </summary>
	void CallbackClosedGetPresent()
	{
		is_waiting_effect_ = false;
	}

	/// <summary>
	/// Loads history with its own flag, which Callback_RequestGetHistoryData clears; the
	/// empty-history placeholder is shown when no rows came back.
	/// </summary>
	IEnumerator SetupHistoryRoutine()
	{
		ShowNowLoading();

		is_requesting_history_ = true;
		RequestGetHistory(current_history_page_, CELL_COUNT_IN_ONE_PAGE);
		yield return new WaitForSeconds(0.25f);

		while (is_requesting_history_)
		{
			yield return new WaitForEndOfFrame();
		}

		object_nothing_display_preset_.SetActive(false);
		object_nothing_display_history_.SetActive(list_sorted_history_.Count <= 0);

		GetActiveListView().Refresh();

		HideNowLoading();
	}

	protected override void CallbackOpenedAnimation()
	{
		base.CallbackOpenedAnimation();
	}

	/// <summary>
	/// close_action runs only if something was claimed or the server count differed from badgeNum;
	/// the shared SentPresentList data is cleared before the base close runs.
	/// </summary>
	protected override void CallbackClosedAnimation()
	{
        if (is_received_ && close_action != null)
        {
            close_action();
        }

		//プレゼントボックス閉じるのでdictionaryをクリア
		SentPresentList.GetInstance().ClearPresentData();              
		base.CallbackClosedAnimation();
	}

	void SetupConnection(IModalPresentBoxConnection target)
	{
		delegater_ = target;
	}

	/// <summary>
	/// Both list views call this with a position on the current page. History rows come from the
	/// local list, and present rows come from SentPresentList at the mapped index.
	/// </summary>
	SentPresentList.SentPresentData GetPresentDataInfo(int in_page_index)
	{
		int list_index = GetNowPageIndex(in_page_index);

		if (is_history_mode_)
		{
			return list_history_info_[list_sorted_history_[list_index]];
		}

		return SentPresentList.GetInstance().GetSentPresentData(list_sorted_present_[list_index]);
	}

	int GetCurrentPage()
	{
		if (is_history_mode_)
		{
			return current_history_page_;
		}

		return current_present_page_;
	}

	void SetCurrentPage(int page)
	{
		if (is_history_mode_)
		{
			current_history_page_ = page;
		}
		else
		{
			current_present_page_ = page;
		}
	}

	/// <summary>
	/// Uses ceiling division: 23 entries give (23 + 9) / 10 = 3 pages, 20 give 2, and 0 give 0.
	/// </summary>
	int GetMaxPage()
	{
		if (is_history_mode_)
		{
			return (history_count_ + (CELL_COUNT_IN_ONE_PAGE - 1)) / CELL_COUNT_IN_ONE_PAGE;
		}

		return (present_count_ + (CELL_COUNT_IN_ONE_PAGE - 1)) / CELL_COUNT_IN_ONE_PAGE;
	}

	List<int> GetSortList()
	{
		if (is_history_mode_)
		{
			return list_sorted_history_;
		}

		return list_sorted_present_;
	}

	/// <summary>
	/// index is a position in the active sorted list. The single present is checked against its cap
	/// with the same per-category rules as receive-all, but without running totals, and the dialog
	/// always names the generic item string.
	/// </summary>
	void CallbackOnclickPresent(int index)
	{
        is_received_ = true;

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);  

		if (is_waiting_receive_connect_)
		{
			return;
		}
		is_waiting_receive_connect_ = true;

		list_request_receive_.Clear();

		List<int> current_sort_list = this.GetSortList();
		list_request_receive_.Add(current_sort_list[index]);

		PresentInfo info = list_present_info_[current_sort_list[index]];

		bool use_dialog = false;

		if (ItemData.IsMoney(info.ItemCategory) &&
			(info.Amout + GlobalData.Get().money) > GlobalData.Get().MONEY_MAX)
		{
			use_dialog = true;
		}
		else if (ItemData.IsStoreCoin(info.ItemCategory) &&
			(info.Amout + GlobalData.Get().getStoreCoin()) > GlobalData.Get().STORE_COIN_MAX)
		{
			use_dialog = true;
		}
		else if (ItemData.IsOden(info.ItemCategory) &&
			(info.Amout + GlobalData.Get().getOden()) > GlobalData.Get().ODEN_MAX)
		{
			use_dialog = true;
		}
		else if (ItemData.IsItem(info.ItemCategory) &&
			(info.Amout + GlobalData.Get().use_item_have_number[info.ItemCategory]) > GlobalData.Get().ITEM_HAVE_MAX)
		{
			use_dialog = true;
		}
        else if (ItemData.IsGachaTicket(info.ItemCategory) && GlobalData.Get().use_item_have_number.ContainsKey(info.ItemCategory) &&
            (info.Amout + GlobalData.Get().use_item_have_number[info.ItemCategory]) > GlobalData.Get().ITEM_HAVE_MAX)
        {
            use_dialog = true;
        }
        else if (ItemData.IsEventPoint(info.ItemCategory))
        {
            if (!GlobalData.Get().event_point.ContainsKey(info.ItemCategory - 5000))
            {
                GlobalData.Get().event_point.Add(info.ItemCategory - 5000, 0);
            }

			if ((info.Amout + GlobalData.Get().event_point[info.ItemCategory - 5000]) > GlobalData.Get().EVENT_POINT_MAX)
			{
				use_dialog = true;
			}
		}

		if (use_dialog)
        {
            ModalMessage.Open(GameStrings.GetInstance().GetString("LIMIT_PRESENT_TITLE"),
                GameStrings.GetInstance().GetString("LIMIT_PRESENT_MESSAGE", GameStrings.GetInstance().GetString("ITEM")));

            is_waiting_receive_connect_ = false;
            return;
        }

        List<long> list_id = new List<long>();
		list_id.Add(info.Id);

		StartCoroutine(ReceivePresentRoutine(list_id));
    }

	/// <summary>
	/// Adds page cells only for pages beyond the ones already present, so cells are kept across
	/// reloads even when the page count shrinks. Each cell calls ChangePage with its 1-based
	/// number.
	/// </summary>
	void CreatePage()
	{
		RectTransform viewRect = scroll_page_view_root_.content.transform as RectTransform;

		int current_children_count = viewRect.childCount;

		int max_page = GetMaxPage();

		for (int i = current_children_count; i < max_page; i++)
		{
			GameObject instantiated_self = Instantiate(prefab_page_cell_) as GameObject;
			instantiated_self.transform.SetParent(viewRect, false);
			PresentPageCell page_cell_ = instantiated_self.GetComponent<PresentPageCell>();
			if (null != page_cell_)
			{
				page_cell_.SetPageNumber(i + 1);
				page_cell_.OnClickedButtonCallback = ChangePage;
			}
		}

		HorizontalLayoutGroup grid_layout = scroll_page_view_root_.content.gameObject.GetComponent<HorizontalLayoutGroup>();

		if (null != grid_layout)
		{
			// Total width is estimated as spacing times page count. If that exceeds the viewport,
			// the content is offset right by half the excess: spacing 60, 10 pages and a 400-wide
			// view give 600 and an offset of 100.
			float total_width = grid_layout.spacing * max_page;
			RectTransform parent_rect = scroll_page_view_root_.transform as RectTransform;
			Rect rect = parent_rect.rect;

			if (total_width > rect.width)
			{
				float diff = (total_width - rect.width) * 0.5f;

				scroll_page_view_root_.enabled = false;
				viewRect.localPosition = new Vector3(diff, 0, 0);
				scroll_page_view_root_.enabled = true;
			}
		}
	}

	/// <summary>
	/// Clamps to 1 first and to GetMaxPage second, so with a max of 0 any request ends at 0. A page
	/// equal to the current one does nothing; otherwise the page is stored, the texts are refreshed
	/// and the page is fetched with the overlay.
	/// </summary>
	void ChangePage(int page)
	{

		if (page < MINIMAM_PAGE_INDEX_NUMBER)
		{
			page = MINIMAM_PAGE_INDEX_NUMBER;
		}

		if (page >= GetMaxPage())
		{
			page = GetMaxPage();
		}

		if (page != GetCurrentPage())
		{
			SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

			button_page_left_.interactable = false;
			button_page_right_.interactable = false;
			SetCurrentPage(page);
			RefleshPageCountText(GetCurrentPage(), GetMaxPage());
            StartCoroutine(ChangePageRoutine(true));
        }
	}

	void RefleshPresentCountText()
	{
		text_present_count_.text = string.Format(FORMAT_PRESENT_COUNT, present_count_, present_max_count_);
	}


	/// <summary>
	/// Besides the page text, this toggles the empty placeholders, the receive-all button and the
	/// arrows; only the active mode's emptiness is tested. Page 1 of 3 leaves left disabled and
	/// right enabled, and page 3 of 3 does the reverse.
	/// </summary>
	void RefleshPageCountText(int current_page, int max_page)
	{
		bool is_null_preset = false;
		bool is_null_history = false;

		if(is_history_mode_)
		{
			is_null_history = (0 >= GetSortList().Count);
		}
		else
		{
			is_null_preset = (0 >= GetSortList().Count);
		}

		button_receive_all_.interactable = !is_null_preset;

		object_nothing_display_preset_.SetActive(is_null_preset);
		object_nothing_display_history_.SetActive(is_null_history);
		
		// Clamped for display only; the stored page is left unchanged.
		if (current_page > max_page)
		{
			current_page = max_page;
		}

		text_page_count_.text = string.Format(FORMAT_PAGE_COUNT, current_page, max_page);

		group_page_.SetActive(GetSortList().Count > 0);

		button_page_left_.interactable = false;
		button_page_right_.interactable = false;

		if ((MINIMAM_PAGE_INDEX_NUMBER < max_page) && (MINIMAM_PAGE_INDEX_NUMBER < current_page))
		{
			button_page_left_.interactable = true;
		}

		if (current_page < max_page)
		{
			button_page_right_.interactable = true;
		}
	}

	void RefleshWarningHistoryText()
	{
		text_warning_present_.text = string.Format(FORMAT_WARNING_PRESENT, present_max_count_);
	}

	void RefleshWarningPresentText()
	{
		text_warning_history_.text = string.Format(FORMAT_WARNING_HISTORY, history_max_count_);
	}

	PresentBoxListView GetActiveListView()
	{
		if (is_history_mode_)
		{
			return history_list_view_;
		}

		return present_list_view_;
	}

	void ShowNowLoading()
	{
		object_now_loading_.SetActive(true);
	}

	void HideNowLoading()
	{
		object_now_loading_.SetActive(false);
	}

	static readonly string kPresentCount = "reserved";
	static readonly string kPresentMaxCount = "reserved_max";
	static readonly string kHistoryCount = "received";
	static readonly string kHistoryMaxCount = "received_max";
	/// <summary>
	/// Stores the clamped counts and caps, then releases the wait in SetupPresentBoxRoutine.
	/// </summary>
	public void Callback_RequestGetPresentCount(int present_count, int history_count, int present_max_count, int history_max_count)
	{
		present_count_ = present_count;
		history_count_ = history_count;
		present_max_count_ = present_max_count;
		history_max_count_ = history_max_count;

		is_requesting_count_ = false;
	}

	/// <summary>
	/// Missing cap keys fall back to 200 and 100, and missing counts default to 0. Counts are
	/// clamped to their cap, so reserved 250 with cap 200 yields 200. Each value is parsed from the
	/// JSON node's text form.
	/// </summary>
	void CallbackSucceeded_RequestGetPresentCount(string result)
	{
		JSONObject json = new JSONObject(result);

		int present_maxcount = PRESENT_MAX_COUNT;
		if (json.keys.Contains(kPresentMaxCount))
		{
			present_maxcount = int.Parse(json.GetField(kPresentMaxCount).ToString());
		}
		int history_maxcount = HISTORY_MAX_COUNT;
		if (json.keys.Contains(kHistoryMaxCount))
		{
			history_maxcount = int.Parse(json.GetField(kHistoryMaxCount).ToString());
		}

		int present_count = 0;
		if (json.keys.Contains(kPresentCount))
		{
			present_count = int.Parse(json.GetField(kPresentCount).ToString());
			if (present_count > present_maxcount)
			{
				present_count = present_maxcount;
            }
            // A server count that differs from the badge passed to Open counts as a change for
            // close_action.
            if (present_count != badgeNum)
            {
                is_received_ = true;
            }
		}
		int history_count = 0;
		if (json.keys.Contains(kHistoryCount))
		{
			history_count = int.Parse(json.GetField(kHistoryCount).ToString());
			if (history_count > history_maxcount)
			{
				history_count = history_maxcount;
			}
		}

		if (delegater_ != null)
		{
			delegater_.Callback_RequestGetPresentCount(present_count, history_count, present_maxcount, history_maxcount);
		}
	}

	static readonly string kPresentInfo = "list";
	static readonly string kInfoId = "id";
	static readonly string kInfoItemType = "it";
	static readonly string kInfoUnit = "ui";
	static readonly string kInfoAmout = "am";
	static readonly string kInfoDescription = "dc";
	static readonly string kInfoTimestamp = "dt";
	static readonly string kInfoType = "type";
	static readonly string kInfoValue = "value";
	static readonly string kInfoOden = "user_oden";
	/// <summary>
	/// Replaces the SentPresentList contents and the sorted positions with this page, in arrival
	/// order, wrapping each date in the present date format. The same position indexes
	/// SentPresentList, list_sorted_present_ and list_present_info_.
	/// </summary>
	public void Callback_RequestGetPresentData(List<PresentInfo> list_present)
	{
		list_sorted_present_.Clear();
		SentPresentList.GetInstance().ClearPresentData();

		int index = 0;
		foreach (PresentInfo data in list_present)
		{
			SentPresentList.GetInstance().SetSentPresentData(data.Kind, data.UnitId, data.Amout, data.Description
				, string.Format(FORMAT_CELL_DATE_PRESENT, data.Date), data.ItemCategory );
			list_sorted_present_.Add(index++);
		}

		// Copied into a new list, so later changes to the caller's list do not affect the cap
		// checks.
		list_present_info_ = new List<PresentInfo>(list_present);

		is_requesting_info_ = false;
	}

	/// <summary>
	/// Cells without an id are skipped, and cells with an item type of 0 or below are dropped.
	/// Types under 1000 become a Kind after the bias (3 becomes 2), while 1005 stays a category.
	/// Descriptions lose their surrounding double quotes.
	/// </summary>
	void CallbackSucceeded_RequestGetPresentData(string result)
	{
		List<PresentInfo> list = new List<PresentInfo>();

		JSONObject json = new JSONObject(result);

		if (json.keys.Contains(kPresentInfo))
		{
			JSONObject json_data = json.GetField(kPresentInfo);

			int count = json_data.Count();

			for (int i = 0; i < count; i++)
			{
				JSONObject json_cell = json_data[i];

				if (!json_cell.keys.Contains(kInfoId))
				{
					continue;
				}

				long id = long.Parse(json_cell.GetField(kInfoId).ToString());
				int item_type = int.Parse(json_cell.GetField(kInfoItemType).ToString());
				int unit_id = int.Parse(json_cell.GetField(kInfoUnit).ToString());
				int amout = int.Parse(json_cell.GetField(kInfoAmout).ToString());
				string description = json_cell.GetField(kInfoDescription).ToString();
				string timestamp = json_cell.GetField(kInfoTimestamp).ToString();
				if (item_type > 0)
				{
					if (item_type < 1000)
					{
						item_type -= ITEMDATA_KIND_BIAS;
						list.Add(new PresentInfo(id, (ItemData.Kind)item_type, unit_id, amout, TrimStringDoubleQuotes(description), timestamp));
					}
					else
					{
						list.Add(new PresentInfo(id, item_type, unit_id, amout, TrimStringDoubleQuotes(description), timestamp));
					}
				}
				

			}
		}

		if (delegater_ != null)
		{
			delegater_.Callback_RequestGetPresentData(list);
		}
	}

	static readonly string kReceiveKey = "ids";
	static readonly string kPresentResult = "result";
	/// <summary>
	/// Only sets flags: history becomes stale and ReceivePresentRoutine resumes. The parsed list is
	/// not stored.
	/// </summary>
	public void Callback_RequestReceivePresent(List<PresentInfo> list_result)
	{
		is_dirty_history_ = true;
		is_requesting_receive_ = false;
		//受け取りしたら履歴を更新
	}

	/// <summary>
	/// Parses the result array with the same id, type and bias rules as the page parser, and hands
	/// the list to the interface callback.
	/// </summary>
	void CallbackSucceeded_RequestReceivePresent(string result)
	{
		List<PresentInfo> list = new List<PresentInfo>();

		JSONObject json = new JSONObject(result);

		if (json.keys.Contains(kPresentResult))
		{
			JSONObject json_data = json.GetField(kPresentResult);

			int count = json_data.Count();

			for (int i = 0; i < count; i++)
			{
				JSONObject json_cell = json_data[i];

				if (!json_cell.keys.Contains(kInfoId))
				{
					continue;
				}

				long id = long.Parse(json_cell.GetField(kInfoId).ToString());
				int item_type = int.Parse(json_cell.GetField(kInfoItemType).ToString());
				int unit_id = int.Parse(json_cell.GetField(kInfoUnit).ToString());
				int amout = int.Parse(json_cell.GetField(kInfoAmout).ToString());
				string description = json_cell.GetField(kInfoDescription).ToString();
				string timestamp = json_cell.GetField(kInfoTimestamp).ToString();
				int type = 0;
				int value = 0;
				int oden = 0;
				if (json_cell.keys.Contains(kInfoType))
				{
					type = int.Parse(json_cell.GetField(kInfoType).ToString());
					value = int.Parse(json_cell.GetField(kInfoValue).ToString());
				}
				if (json_cell.keys.Contains(kInfoOden))
				{
					oden = int.Parse(json_cell.GetField(kInfoOden).ToString());
				}

				if (item_type > 0)
				{
					if (item_type < 1000)
					{
						item_type -= ITEMDATA_KIND_BIAS;
						list.Add(new PresentInfo(id, (ItemData.Kind)item_type, unit_id, amout,
							TrimStringDoubleQuotes(description), timestamp));
					}
					else
					{
						list.Add(new PresentInfo(id, item_type, unit_id, amout, TrimStringDoubleQuotes(description), timestamp));
					}
				}
			}
		}

		if (delegater_ != null)
		{
			delegater_.Callback_RequestReceivePresent(list);
		}
	}

	static readonly string kHistoryInfo = "history";
	/// <summary>
	/// Rebuilds the local history rows with the history date format and marks history as current.
	/// It clears both waiting flags because either ChangePageRoutine or SetupHistoryRoutine may be
	/// waiting.
	/// </summary>
	public void Callback_RequestGetHistoryData(List<PresentInfo> list_history)
	{
		is_dirty_history_ = false;

		list_sorted_history_.Clear();
		list_history_info_.Clear();

		int index = 0;
		foreach (PresentInfo data in list_history)
		{
			SentPresentList.SentPresentData history_info = new SentPresentList.SentPresentData(
				data.Kind, data.UnitId, data.Amout, data.Description
				, string.Format(FORMAT_CELL_DATE_HISTORY, data.Date)
				, data.ItemCategory );

			list_history_info_.Add(history_info);

			list_sorted_history_.Add(index++);
		}


		is_requesting_info_ = false;
		is_requesting_history_ = false;
	}

	/// <summary>
	/// Unlike the page parser, this skips cells that lack an item type key rather than an id.
	/// </summary>
	void CallbackSucceeded_RequestGetHistory(string result)
	{
		List<PresentInfo> list = new List<PresentInfo>();

		JSONObject json = new JSONObject(result);

		if (json.keys.Contains(kHistoryInfo))
		{
			JSONObject json_data = json.GetField(kHistoryInfo);

			int count = json_data.Count();

			for (int i = 0; i < count; i++)
			{
				JSONObject json_cell = json_data[i];

				if (!json_cell.keys.Contains(kInfoItemType))
				{
					continue;
				}

				long id = long.Parse(json_cell.GetField(kInfoId).ToString());
				int item_type = int.Parse(json_cell.GetField(kInfoItemType).ToString());
				int unit_id = int.Parse(json_cell.GetField(kInfoUnit).ToString());
				int amout = int.Parse(json_cell.GetField(kInfoAmout).ToString());
				string description = json_cell.GetField(kInfoDescription).ToString();
				string timestamp = json_cell.GetField(kInfoTimestamp).ToString();
				if (item_type > 0)
				{
					if (item_type < 1000)
					{
						item_type -= ITEMDATA_KIND_BIAS;
						list.Add(new PresentInfo(id, (ItemData.Kind)item_type, unit_id, amout, TrimStringDoubleQuotes(description), timestamp));
					}
					else
					{
						list.Add(new PresentInfo(id, item_type, unit_id, amout, TrimStringDoubleQuotes(description), timestamp));
					}
				}
			}
		}

		if (delegater_ != null)
		{
			delegater_.Callback_RequestGetHistoryData(list);
		}
	}

	/// <summary>
	/// A quoted "abc" becomes abc; strings that don't both start and end with a double quote are
	/// returned unchanged.
	/// </summary>
	string TrimStringDoubleQuotes(string str)
	{
		if (str.StartsWith("\"") && str.EndsWith("\""))
		{
			int length = str.Length;
			return str.Substring(1, length - 2);	//	"を中抜き
		}

		return str;
	}

	/// <summary>
	/// Sends no parameters; the result goes to CallbackSucceeded_RequestGetPresentCount.
	/// </summary>
	void RequestGetPresentCount()
	{
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(
		  UrlDefine.Get(UrlDefine.Kind.GET_PRESENT_COUNT),
		  null,
		  CallbackSucceeded_RequestGetPresentCount,
		  null
		);
	}

	const string kLimitPage = "page_no";
	const string kLimitCount = "limit";
	/// <summary>
	/// Sends the 1-based page and the page size as strings.
	/// </summary>
	void RequestGetPresentBoxInfo(int page, int count)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add(kLimitPage, page.ToString());
		dic.Add(kLimitCount, count.ToString());

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(
		  UrlDefine.Get(UrlDefine.Kind.GET_PRESENT_BOX_INFO),
		  dic,
		  CallbackSucceeded_RequestGetPresentData,
		  null
		);
	}

	const string kLimitHistoryPage = "page_no";
	const string kLimitHistoryCount = "limit";

	/// <summary>
	/// プレゼント受け取り
	/// </summary>
	void RequestReceivePresent(List<long> list_receive_request)
	{
		// Joins the ids with commas, so ids 12 and 34 are sent as 12,34 under the ids key.
		Dictionary<string, string> dic = new Dictionary<string, string>();

		string str = string.Empty;

		bool is_first = true;
		foreach (int request_index in list_receive_request)
		{
			if (!is_first)
			{
				str += ",";
			}
			str += request_index.ToString();
			is_first = false;
		}

		dic.Add(kReceiveKey, str);

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(
			UrlDefine.Get(UrlDefine.Kind.RECEIVE_PRESENT_BOX),
			dic,
			CallbackSucceeded_RequestReceivePresent,
			null
		);
	}

	/// <summary>
	/// Sends the same page and limit fields as the present request, to the history endpoint.
	/// </summary>
	void RequestGetHistory(int page, int count)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add(kLimitHistoryPage, page.ToString());
		dic.Add(kLimitHistoryCount, count.ToString());

		SingletonMonoBehaviour<APIConnector>.Instance.WWW(
		  UrlDefine.Get(UrlDefine.Kind.GET_PRESENT_HISTORY),
		  dic,
		  CallbackSucceeded_RequestGetHistory,
		  null
		);
	}
}
