/*
 * Builds a horizontally snapping carousel with one deck view per sortie deck, and keeps its arrow
 * buttons and centered deck in step. Init must run after sortieDeckData is set: it instantiates
 * the views, sizes the content area to fit them, centers the main deck and hooks the snap rect's
 * callbacks. A finished snap plays a sound (suppressed during initial centering), refreshes the
 * arrows and raises onCenterDeckChange. Other methods redraw views from fresh data, toggle details
 * mode, pass drag-and-drop callbacks to every view, and step one deck left or right.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SortieTeam : MonoBehaviour
{
    private const float ARROW_ANIM_DISTANCE = 20.0f;

    public delegate void OnCenterDeckChange();

    /// <summary>
    /// Defaults to an empty delegate so it can be invoked without a null check.
    /// </summary>
    public OnCenterDeckChange onCenterDeckChange = delegate() { };

    public RectTransform BasePanel;
    public Transform deckArea;
    public ScrollSnapRect scrollSnapRect;

    public GameObject buttonLeft;
    public GameObject buttonRight;
    public GameObject EditTeamButton;

    public GridLayoutGroup scrollGrid;

    [NonSerialized]
    public bool isEditable = true;

    [NonSerialized]
    public SortieDeckContainer sortieDeckData = null;
    [NonSerialized]
    public List<DeckView> deckViews = new List<DeckView>();

    /// <summary>
    /// Gates the snap sound; cleared while SetCenterItem positions the initial deck and set again
    /// half a second later.
    /// </summary>
    bool isScrollRectOnFinishSnapSE;

    public DeckView centerDeck
    {
        // Indexes deckViews by the snap position, so it relies on deckViews matching the order of
        // deckArea's children.
        get { return this.deckViews[this.scrollSnapRect.GetHorizontalIndex()]; }
    }

    void Start()
    {
        MyTween.Add(
	        this.buttonLeft,
	        1,
	        0,
	        MyTween.Loop.PING_PONG_LOOP
        ).Move2D(new Vector2(-20, 0));

        MyTween.Add(
            this.buttonRight,
            1,
            0,
            MyTween.Loop.PING_PONG_LOOP
        ).Move2D(new Vector2(-20, 0));

        if (this.EditTeamButton != null){
            this.EditTeamButton.GetComponent<Image>().sprite =
                SpriteManager.GetSprite(SpriteManager.Atlas.None, "map_formation_bt", "map/map_dialog");
        }
    }

    public void Init(bool is_details_mode = false)
    {
        this.isScrollRectOnFinishSnapSE = true;

        this.SettingDeckViews(is_details_mode);

        this.UpdateScrollButtons(this.scrollSnapRect.GetHorizontalIndex(), 0);
        this.scrollSnapRect.onFinishSnap = this.ScrollRectOnFinishSnap;
        this.scrollSnapRect.onInitialize = this.ScrollRectOnInitialize;
    }

    /// <summary>
    /// Hides both arrows while a programmatic snap runs; ScrollRectOnFinishSnap shows the right
    /// ones again through UpdateScrollButtons.
    /// </summary>
    void ScrollRectOnEndDrag(int xIndex, int yIndex)
    {
        this.buttonLeft.GetComponent<Image>().enabled = false;
        this.buttonRight.GetComponent<Image>().enabled = false;
    }

    void ScrollRectOnFinishSnap(int xIndex, int yIndex)
    {
        if(this.isScrollRectOnFinishSnapSE){
            SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
        }

        this.UpdateScrollButtons(xIndex, yIndex);
        this.onCenterDeckChange();
    }

    void ScrollRectOnInitialize(int xIndex, int yIndex)
    {
        this.UpdateScrollButtons(xIndex, yIndex);
    }

    void UpdateScrollButtons(int xIndex, int yIndex)
    {
        // With three decks, index 0 hides the left arrow, index 2 hides the right, and index 1
        // shows both; a single deck hides both.
        this.buttonLeft.GetComponent<Image>().enabled = (xIndex != 0);
        this.buttonRight.GetComponent<Image>().enabled = (xIndex != deckArea.childCount - 1);
    }

    public void ReDrawDeckView(bool isMainDeckToCenter)
    {
        foreach (var deckView in this.deckViews)
        {
            // Views whose team id has no deck in the data keep their old contents; if several
            // decks have main_flag 1, the last one processed ends up centered.
            SortieDeck deck_data = this.sortieDeckData.GetSortieDeck(deckView.team_id);

            if (deck_data != null)
            {
                // データから更新
                deckView.deck = deck_data;
                deckView.Draw();

                // メインデッキをセンターへ
                if (isMainDeckToCenter && deck_data.main_flag == 1)
                {
                    this.ChangeCenterDeck(deckView.index);
                }
            }
        }
    }

    public void SetDetailsMode(bool is_details_mode)
    {
        foreach (var deckView in this.deckViews)
        {
            deckView.SetDetailsMode(is_details_mode);
        }
    }

    private void SettingDeckViews(bool is_details_mode)
    {
        GlobalData gd = GlobalData.Get();
        int deck_count = gd.sortie_decks.Count;

        // Stays 0 when no deck has main_flag 1; with several, the last one wins.
        int center_deck_index = 0;
        for (int i = 0; i < this.sortieDeckData.sortie_decks.Count; ++i)
        {
            SortieDeck deck = this.sortieDeckData.sortie_decks[i];

            if(deck.main_flag == 1){
                center_deck_index = i;
            }

            GameObject deckView_ = GameObject.Instantiate(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Team/DeckView"));
            DeckView deckView = deckView_.GetComponent<DeckView>();
            if (deckView == null)
            {
                // Skipping leaves the deck without a view, and later views still take their data
                // index i.
                continue;
            }

            deckView.gameObject.name = "deck_" + deck.team_id;
            deckView.index = i;
            deckView.team_id = deck.team_id;
            deckView.deck = deck;
            deckView.isEditable = this.isEditable;
            deckView.Draw();
            deckView.SetDetailsMode(is_details_mode);

            // Parented without keeping world position, then reset so the grid layout alone decides
            // where the view sits.
            deckView.transform.SetParent(deckArea, false);
            deckView.transform.localPosition = Vector3.zero;
            deckView.transform.localScale = Vector3.one;

            this.deckViews.Add(deckView);
        }

        // デッキエリアのサイズをデッキ数に合わせる
        RectTransform deckAreaTransform = this.deckArea.GetComponent<RectTransform>();
        // Width is cells plus the gaps between them: three cells 400 wide with spacing 20 give
        // 3*400 + 2*20 = 1240.
        deckAreaTransform.sizeDelta = new Vector2(
            scrollGrid.cellSize.x * (deckArea.childCount) + scrollGrid.spacing.x * (deckArea.childCount - 1),
            deckAreaTransform.sizeDelta.y
        );

        scrollSnapRect.SetStatus(this.deckArea.childCount, 0);

        // 初回起動時
        if (this.gameObject.activeInHierarchy)
        {
            // Coroutines only start on active objects, so an inactive object centers immediately
            // through ChangeCenterDeck instead; the sound is muted so the initial snap stays
            // silent.
            this.isScrollRectOnFinishSnapSE = false;
            this.StartCoroutine(this.SetCenterItem(center_deck_index));
        }
        else
        {
            this.ChangeCenterDeck(center_deck_index);
        }
    }

    IEnumerator SetCenterItem(int index)
    {
        // wait until scrollView is active.
        yield return new WaitForSeconds(.05f);

        RectTransform scrollViewTfm = this.scrollSnapRect.transform as RectTransform;
        Vector2 scrollViewSize = scrollViewTfm.sizeDelta;
        float width = scrollViewSize.x;
        float contentWidth = (this.deckArea as RectTransform).sizeDelta.x;

        // スクロールしない場合
        if (contentWidth <= width)
        {
            yield break;
        }

        int n = this.deckArea.childCount;
        // x is the centre of the item as a fraction of content width, scrollX shifts it left by
        // half the viewport, and dividing by the scrollable fraction gives a normalized position.
        // Example: 5 decks, content 2000, viewport 400, index 2 gives x = 0.5, scrollX = 0.5 - 0.1
        // = 0.4, nx = 0.4 / 0.8 = 0.5; index 0 gives 0 and index 4 gives 1.
        float x = ((index) + 0.5f) / n;
        float scrollX = x - (0.5f * width / contentWidth);
        float nx = (scrollX / (1 - (width / contentWidth)));

        ScrollSnapRect scrollRect = scrollViewTfm.GetComponent<ScrollSnapRect>();
        scrollSnapRect.SetSnapRect((int)Mathf.Clamp(index, 0, deckViews.Count-1), 0);

        // Rounded to one decimal, so positions land on steps of 0.1.
        nx = (float)Math.Round(nx, 1);
        scrollRect.horizontalNormalizedPosition = nx;
        this.UpdateScrollButtons(index, 0);
        scrollRect.SetDefaultPosition(index, 0);

        // wait swipe second.
        yield return new WaitForSeconds(0.5f);

        // Re-enabled only after the half-second wait, so the snap finishing from the initial
        // positioning plays no sound.
        this.isScrollRectOnFinishSnapSE = true;
    }

    /// <summary>
    /// Only views that already exist receive the callbacks, so this must be called after Init.
    /// </summary>
    public void SetSortieDropActions(
        Action<GameObject, GameObject> dropCallback,
        Action<GameObject> dragStartCallback,
        Action<GameObject> dragEndCallback
    )
    {
        foreach (var deckView in this.deckViews)
        {
            deckView.dropCallback = dropCallback;
            deckView.dragStartCallback = dragStartCallback;
            deckView.dragEndCallback = dragEndCallback;
        }
    }

	public void TouchPrevDeck()
	{
        // Clamping keeps the target inside the deck range, so pressing at the first or last deck
        // snaps to that same deck.
        this.scrollSnapRect.SetSnapRect((int)Mathf.Clamp(this.centerDeck.index - 1, 0, deckViews.Count-1), 0);
        this.ScrollRectOnEndDrag(scrollSnapRect.GetHorizontalIndex(), 0);
	}

	public void TouchNextDeck()
	{
        this.scrollSnapRect.SetSnapRect((int)Mathf.Clamp(this.centerDeck.index + 1, 0, deckViews.Count-1), 0);
        this.ScrollRectOnEndDrag(scrollSnapRect.GetHorizontalIndex(), 0);
    }

    public void TouchTeamEdit()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
        SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Team");
		GlobalData.Get ().teamEditFlag = true;
    }

	void ChangeCenterDeck(int index)
    {
		// Moves the snap rect and raises onCenterDeckChange directly, without the snap sound or
		// arrow refresh that a finished snap triggers.
		this.scrollSnapRect.SetDefaultPosition(index, 0);
		this.onCenterDeckChange();
    }
}
