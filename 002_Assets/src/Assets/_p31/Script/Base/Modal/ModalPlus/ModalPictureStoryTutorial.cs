/*
 * Builds a paged picture tutorial. OpenWithCallback opens the modal, stores the open and close
 * callbacks, and calls SetupLayout. SetupLayout clones one tutorial image and one pager dot for
 * each ImageInfo and sizes the scroll content to fit them. The arrow buttons only ask the scroll
 * to snap. Both arrow snaps and swipes come back through OnFinishSnap, which sets page_ and calls
 * AttachNowPage to recolour the dots, toggle the arrows and show the close button on the last
 * page.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ModalPictureStoryTutorial : ModalPresentBoxGet
{
	// ---------------------------------------------------

	[SerializeField]
	private Image		image_arrow_left_;
	[SerializeField]
	private Image		image_arrow_right_;

	[SerializeField]
	private Image		image_pager_;

	[SerializeField]
	private Image		image_mask_;

	[SerializeField]
	private Image		image_tutorial_;

	[SerializeField]
	private Animator	animator_arrow_left_;

	[SerializeField]
	private Animator	animator_arrow_right_;

	[SerializeField]
	private ScrollSnapRect	scroll_;

	[SerializeField]
	private GridLayoutGroup	grid_layout_group_;


	// ---------------------------------------------------

	private int				page_;
	private int				max_page_;

	/// <summary>
	/// Holds one dot clone per page, in page order; the entry at index page_ is the highlighted
	/// one.
	/// </summary>
	List<Image>				list_image_pager_;

	/// <summary>
	/// Optional actions; when set, they run before Close in OnClickCancel and OnClickOk, and null
	/// skips them.
	/// </summary>
	private Action			on_click_cancel_delegator_;
	private Action			on_click_ok_delegator_;

	// ---------------------------------------------------

	public class ImageInfo
	{
		private string		asset_name_	= string.Empty;
		private string		sprite_name_	= string.Empty;

		public ImageInfo(string asset_name, string sprite_name)
		{
			asset_name_		= asset_name;
			sprite_name_	= sprite_name;
		}

	    private ImageInfo()
	    {
        }


		public	string		AssetName
		{
			get
			{
				return	asset_name_;
			}
		}


		public	string		SpriteName
		{
			get
			{
				return	sprite_name_;
			}
		}
	}
	// ---------------------------------------------------

	public	Action		OnClickCancelDelegator
	{
		set
		{
			on_click_cancel_delegator_	= value;
		}
	}

	public	Action		OnClickOkDelegator
	{
		set
		{
			on_click_ok_delegator_	= value;
		}
	}
	// ---------------------------------------------------

	public static ModalPictureStoryTutorial	OpenWithCallback(List<ModalPictureStoryTutorial.ImageInfo> list_image_info, Action callback_opened, Action callback_closed, bool is_first = false, GameObject other = null)
	{
		ModalPictureStoryTutorial box = Open<ModalPictureStoryTutorial>("ModalPictureStoryTutorial", other);


		// Swiping stays off during the opening animation; CallbackOpenedAnimation turns the scroll
		// back on.
		box.scroll_.enabled	   = false;

		box.callback_opened_	= callback_opened;
		box.callback_closed_	= callback_closed;
		box.SetupLayout(list_image_info);
		if (is_first) {
			// The close button is hidden at first; AttachNowPage activates it again once the last
			// page is reached.
			box.close.gameObject.SetActive(false);
		}
		return box;
	}

	protected override	void	CallbackOpenedAnimation()
	{
		base.CallbackOpenedAnimation();

		scroll_.enabled	= true;
	}

	public	void	OnClickCancel()
	{
		if (on_click_cancel_delegator_ != null) {
			on_click_cancel_delegator_();
		}
		Close ();
	}

	public	void	OnClickOk()
	{
		if (on_click_ok_delegator_ != null) {
			on_click_ok_delegator_();
		}
		Close ();
	}

	public	void	OnClickArrowLeft()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		// page_ is not changed here; it is set in OnFinishSnap when the snap completes. The sound
		// plays even when no move is possible.
		if (page_ > 0) {
			scroll_.SetSnapRect(page_ - 1, 0);
		}
	}

	public	void	OnClickArrowRight()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		if (page_ < max_page_ - 1) {
			scroll_.SetSnapRect(page_ + 1, 0);
		}
	}

	public	void	SetupLayout(List<ModalPictureStoryTutorial.ImageInfo> list_image_info)
	{
        image_arrow_left_.sprite    = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Arrow", "/daily_minigame_modal");
        image_arrow_right_.sprite   = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Arrow", "/daily_minigame_modal");

		animator_arrow_left_.Play("Right");
		animator_arrow_right_.Play("Left");

		image_mask_.sprite			= SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Page", "/daily_minigame_modal");
		
		// X accumulates the content width: one cell per image, plus the spacing between cells.
		float X = 0;

		list_image_pager_  = new List<Image>();

		foreach (var pict in list_image_info) {

			// Each clone is activated explicitly, because it is copied from the image_tutorial_
			// template.
			Image 	child_image = Instantiate(image_tutorial_);
					child_image.transform.SetParent(scroll_.content, false);
			        child_image.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, pict.SpriteName, pict.AssetName);
			        child_image.gameObject.SetActive(true);

			// For example, 3 images with cellSize.x 600 and spacing.x 20 give X = 1800 + 2 × 20 =
			// 1840.
			X	+= grid_layout_group_.cellSize.x;

			Image dot_image =	Instantiate(image_pager_);
			       list_image_pager_.Add(dot_image);
			       dot_image.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.DailyMiniGame, "Page", "/daily_minigame_modal");
			       dot_image.transform.SetParent(image_pager_.transform.parent, false);
			       dot_image.gameObject.SetActive(true);
		}
		page_		= 0;
		// An empty list leaves max_page_ at 0, and AttachNowPage then throws
		// ArgumentOutOfRangeException when it indexes the first dot.
		max_page_	= list_image_pager_.Count;

		X		+= grid_layout_group_.spacing.x * (max_page_ - 1);

		scroll_.SetStatus (max_page_, 0);

		scroll_.content.sizeDelta		= new Vector2(X, 0);
		// In the example above, the anchored x is (1840 - 600) × 0.5 = 620.
		scroll_.content.anchoredPosition= new Vector2((X - grid_layout_group_.cellSize.x) * 0.5f, 0);
		// The callback is hooked before the first SetSnapRect, so every later snap reports the
		// page it reached.
		scroll_.onFinishSnap			= OnFinishSnap;

		// Called directly so the dots and arrows show page 0 without waiting for a snap callback.
		AttachNowPage();

		scroll_.SetSnapRect(0, 0);
	}

	private	void	AttachNowPage ()
	{
		// All dots are reset to blue so only the current page's dot stays red.
		foreach (var image in list_image_pager_) {
			image.color	= Color.blue;
		}
		list_image_pager_[page_].color	= Color.red;

		if (page_ == 0) {
			image_arrow_left_.enabled	= false;
		}
		else {
			image_arrow_left_.enabled	= true;
		}

		// The close button is only ever activated here, never hidden again, so it stays visible
		// once the last page has been seen.
		if (page_ == max_page_ - 1) {
			image_arrow_right_.enabled	= false;
			close.gameObject.SetActive(true);
		}
		else {
			image_arrow_right_.enabled	= true;
		}
	}

	private void OnFinishSnap (int xIndex, int yIndex)
	{
		// xIndex becomes the page; yIndex is ignored because the pages are laid out horizontally.
		page_	= xIndex;
		AttachNowPage();  //Touch Scroll
	}
}
