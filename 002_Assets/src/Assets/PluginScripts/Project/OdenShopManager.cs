/*
 * Shows a paged list of shop items from OdenDealingsData, filtered by tab (normal or limited), by
 * whether each entry is within its period, and by whether secret entries are revealed through the
 * Dekopin control. Start loads the item prefab if none is assigned, then selects the Limited tab,
 * which resets to page 0 and builds that page. It also hooks Dekopin's action so each toggle
 * rebuilds the page. Each rebuild clears the list, creates up to ten item views, and recomputes
 * the page count, page label and prev/next buttons. Touching an item opens a character or item
 * detail modal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OdenShopManager : MonoBehaviour
{
	/// <summary>
	/// Items per page: SetOdenItem slices the filtered list by this and SetPageMax divides by it.
	/// </summary>
	private const int PAGE_DISP_MAX = 10;

	public enum eTabType
	{
		Normal,
		Limited,
	}

	[SerializeField] GameObject mOdenItemObject;
	public ScrollRect mScrollRect;

	public GameObject mOdenListObject;
	public GameObject mOdenDetailObject;

	public Transform mListView;

	public Image mNormalItemTab;
	public Image mLimitedItemTab;

	private eTabType mTabType;

	public Text mPageText;

	public Button mPagePrevButton;
	public Button mPageNextButton;

	private int mPage;
	private int mPageMax;

	public Dekopin mDekopin;

	void Start()
	{
		if(mOdenItemObject == null)
		{
			mOdenItemObject = SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Shop/OdenItem");
		}

		// Type 1 is the Limited tab, so the shop opens on limited items; this call already builds
		// the first page, so mDekopin must be assigned before Start runs.
		TouchChangeTab(1);

		mDekopin.SetAction(() =>
		{
			UpdatePage();
		});

		// With no secret entry currently in its period, the Dekopin button is disabled.
		if(IsSecretData() == false)
		{
			mDekopin.DisabledButton();
		}

		GameObject miconFoard = GameObject.Find("ImageOdenButton");
		if(miconFoard != null)
		{
			MyTween.Add(miconFoard, 1.0f, 0.0f, MyTween.Loop.PING_PONG_LOOP).Scale(new Vector3(1.05f, 1.05f, 1.0f), null);
		}
	}

	void SetOdenItem()
	{
		mListView.DestroyChildren();

		this.mScrollRect.verticalNormalizedPosition = 1f;

		// Page 2, for example, asks for the range starting at index 20 with a count of 10.
		var list = GetOdenDataList().SafeGetRange(this.mPage * PAGE_DISP_MAX, PAGE_DISP_MAX);
		for(int i = 0; i < list.Count; i++)
		{
			// Secret entries are shown only while Dekopin is active.
			if(this.mDekopin.IsDekopin() == false 
				&& list[i].IsSecret() == true)
			{
				continue;
			}

			GameObject obj = GameObject.Instantiate(mOdenItemObject);
			obj.transform.SetParent(mListView);
			obj.transform.localScale = Vector3.one;
			// Uses the slice index so the views keep the data order.
			obj.transform.SetSiblingIndex(i);

			var offerDealingsInfo = new OdenItemInfo();
			offerDealingsInfo.SetInfo(list[i]);
			var odenItemInfoView = obj.SafeGetComponent<OdenItemInfoView>();
			odenItemInfoView.SetInfoView(offerDealingsInfo);
			odenItemInfoView.SetTouchAction(SetDispOdenDetail);
		}

		GridLayoutGroup glg = mListView.GetComponent<GridLayoutGroup>();
		// The height is one cell-plus-spacing per entry in the slice; 10 entries with cell height
		// 100 and spacing 10 give 1100.
		float y = glg.cellSize.y + glg.spacing.y;
		(mListView as RectTransform).sizeDelta = new Vector2((mListView as RectTransform).sizeDelta.x, list.Count * y);
	}

	List<OdenDealingsData.Data> GetOdenDataList()
	{
		// Secret entries are kept only while Dekopin is active, and every entry must be within its
		// period.
		return OdenDealingsData.Instance.GetDataAll(mTabType == eTabType.Limited).FindAll(x => (this.mDekopin.IsDekopin() == true 
			|| x.IsSecret() == false) && x.IsPeriodInner());
	}

	bool IsSecretData()
	{
		// Counts secret entries that are within their period, using GetDataAll with no argument.
		return OdenDealingsData.Instance.GetDataAll().FindAll(x => x.IsSecret() == true && x.IsPeriodInner()).Count > 0;
	}

	public void TouchChangeTab(int type)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		// Any value other than 1 selects the Normal tab.
		if(type == 1)
		{
			mTabType = eTabType.Limited;

			mLimitedItemTab.color = Color.white;
			mNormalItemTab.color = new Color(0.5f, 0.5f, 0.5f);

			// A higher sibling index draws the active tab over the inactive one.
			mLimitedItemTab.transform.SetSiblingIndex(2);
			mNormalItemTab.transform.SetSiblingIndex(0);
		}
		else
		{
			mTabType = eTabType.Normal;

			mLimitedItemTab.color = new Color(0.5f, 0.5f, 0.5f);
			mNormalItemTab.color = Color.white;

			mLimitedItemTab.transform.SetSiblingIndex(0);
			mNormalItemTab.transform.SetSiblingIndex(2);
		}

		// Resetting to page 0 before SetPageMax makes each tab switch start on the first page.
		this.mPage = 0;
		SetPageMax();

		UpdatePage();
	}

	/// <summary>
	/// 戻る.
	/// </summary>
	public void TouchPrevPage()
	{
		// Already on the first page, so the touch is ignored without a sound.
		if(mPage <= 0)
		{
			return;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		this.mPage--;
		UpdatePage();
	}

	/// <summary>
	/// 進む.
	/// </summary>
	public void TouchNextPage()
	{
		if(mPage >= mPageMax)
		{
			return;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);

		this.mPage++;
		UpdatePage();
	}

	void SetPageMax()
	{
		int num = this.GetOdenDataList().Count;
		// mPageMax is the zero-based last page index: 0 or 10 items give 0, 11 give 1, 25 give 2.
		this.mPageMax = ((num <= 0) ? 0 : (num - 1)) / PAGE_DISP_MAX;
	}

	void UpdatePage()
	{
		// The page count is recomputed after the rebuild because a Dekopin toggle changes how many
		// entries pass the filter.
		SetOdenItem();
		SetPageMax();

		UpdatePageText();
		UpdatePrevNextButton();
	}

	void UpdatePageText()
	{
		// Shown one-based, so mPage 0 with mPageMax 2 reads "1/3".
		this.mPageText.text = string.Format("{0}/{1}", mPage + 1, mPageMax + 1);
	}

	void UpdatePrevNextButton()
	{
		var prev = true;
		var next = true;
		if(mPage <= 0)
		{
			prev = false;
		}
		if(mPage >= mPageMax)
		{
			next = false;
		}
		// The buttons are optional and are only updated when assigned.
		if(this.mPagePrevButton != null)
		{
			this.mPagePrevButton.interactable = prev;
		}
		if(this.mPageNextButton != null)
		{
			this.mPageNextButton.interactable = next;
		}
	}

	/// <summary>
	/// Returns from the detail view to the list and re-enables both tab buttons.
	/// </summary>
	public void SetDispOdenList()
	{
		mOdenListObject.SetActive(true);
		mOdenDetailObject.SetActive(false);

		mNormalItemTab.GetComponent<Button>().interactable = true;
		mLimitedItemTab.GetComponent<Button>().interactable = true;

		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
	}

	public void SetDispOdenDetail(OdenItemInfo info)
	{
		// Touches are ignored while either detail modal is open, so only one opens at a time.
		if(ModalCharaDetail.IsOpened() == true 
			|| ModalItemDetail.IsOpened() == true)
		{
			return;
		}

		if(info.IsKindChara() == true)
		{
			ModalCharaDetail.Open(info, null);
		}
		else
		{
			ModalItemDetail.Open2(info, null);
		}
	}
}
