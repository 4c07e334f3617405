/*
 * Drives one gacha panel in the carousel: SetData fills the banner, price labels and button
 * sprites from GachaData and wires the buttons to the list's handlers. UIFade and UIView show or
 * hide the panel's overlay by tweening every CanvasRenderer under hideUI, plus the info and limit
 * texts. UIFade animates and UIView is effectively instant. The alpha of the first renderer under
 * hideUI is the state that GetButtonEnable reads, so taps count only once the panel is fully
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;


public class GachaUI : MonoBehaviour {
	public GachaUIList.GachaKind type; //! ガチャ種類
	public int id;

	public System.Action onPlayMoneyGacha;

	/// <summary>
	///  null不可
	/// ガチャ回すボタンタッチした時に呼び出す
	/// </summary>
	public System.Action onPlayStoreCoinGacha;

	/// <summary>
	/// null不可
	///  ガチャ回すボタンタッチした時に呼び出す
	/// </summary>
	public System.Action onContinuityPlayMoneyGacha;

	/// <summary>
	/// null不可
	/// 連続ガチャ回すボタンタッチした時に呼び出す
	/// </summary>
	public System.Action onContinuityPlayStoreCoinGacha;

	public Image banner;
	public GameObject hideUI;
	public Button contentButton;
	public Button singleButton;
	public Button multiButton;
	public Text infoText; //ガチャボタンの下の説明

	public GameObject touchBlind; //タッチブロックのオブジェクト
	public Text limitCountText; //! ガチャ限定枠の残りガシャ数テキスト

	/// <summary>
	/// The type argument is the numeric GachaKind value. The first argument given to GachaData.Get
	/// differs from it: Normal uses 1, Rare 2, Event 3 and Ticket 5. A type that matches none of
	/// the four kinds leaves gachaData freshly constructed and the sprite names empty.
	/// </summary>
	public void SetData(int type, int gachaId, UnityEngine.Events.UnityAction singleAction, UnityEngine.Events.UnityAction multiAction) {
		GachaData.Data gachaData = new GachaData.Data ();
		Text buttonText1 = singleButton.gameObject.GetComponentInChildren<Text> ();
		Text buttonText10 = multiButton.gameObject.GetComponentInChildren<Text> ();

		string gachaButtonPath = string.Empty;
		string gachaButtonSpriteType = string.Empty;

		if (type == (int)GachaUIList.GachaKind.Normal) {
			gachaButtonPath = "gacha_bt_";
			gachaButtonSpriteType = "02";

			gachaData = GachaData.Get (1, gachaId);
			this.type = GachaUIList.GachaKind.Normal;
			id = gachaId;
			// The multi button shows ten times the unit cost with thousands separators, for
			// example a coin cost of 300 shows "3,000".
			buttonText10.text = (gachaData.coin * 10).ToString ("#,0");
			buttonText1.text = gachaData.label.Replace ("\\", string.Empty);

		} else if (type == (int)GachaUIList.GachaKind.Rare) {
			gachaButtonPath = "gacha_bt_";
			gachaButtonSpriteType = "01";

			gachaData = GachaData.Get (2, gachaId);
			this.type = GachaUIList.GachaKind.Rare;
			id = gachaId;
			buttonText10.text = (gachaData.diamond * 10).ToString ("#,0");
			buttonText1.text = gachaData.label.Replace ("\\", string.Empty);

		} else if (type == (int)GachaUIList.GachaKind.Event) {
			gachaButtonPath = "gacha_ev_";
			// Event and ticket button sprites are named by a three-digit id, for example id 5
			// gives "gacha_ev_005_01" for single and "gacha_ev_005_02" for multi.
			gachaButtonSpriteType = gachaId.ToString ("D3");

			gachaData = GachaData.Get (3, gachaId);
			this.type = GachaUIList.GachaKind.Event;
			id = gachaId;
			buttonText10.text = (gachaData.event_point * 10).ToString ("#,0");
			buttonText1.text = gachaData.label.ToString().Replace("\\", string.Empty);
		} else if (type == (int)GachaUIList.GachaKind.Ticket) {
			gachaButtonPath = "gacha_ti_";
			gachaButtonSpriteType = gachaId.ToString ("D3");

			gachaData = GachaData.Get (5, gachaId);
			this.type = GachaUIList.GachaKind.Ticket;
			id = gachaId;

			buttonText10.text = (gachaData.amount * 10).ToString ("#,0");
			buttonText1.text = gachaData.label.ToString().Replace("\\", string.Empty);
		}

		this.multiButton.GetComponent<Image> ().sprite = SpriteManager.GetSprite (SpriteManager.Atlas.Gacha,  gachaButtonPath + gachaButtonSpriteType + "_02");
		this.singleButton.GetComponent<Image> ().sprite = SpriteManager.GetSprite (SpriteManager.Atlas.Gacha,  gachaButtonPath + gachaButtonSpriteType + "_01");
		this.infoText.text = gachaData.info;

		// Both names use the kind value plus one as two digits. The second name also uses id/10+1.
		// For example, Event (2) with id 23 gives "gacha_banner_03_23" and "_03_03".
		this.banner.sprite = SpriteManager.GetSprite (SpriteManager.Atlas.GachaBanner,
			         string.Format ("gacha_banner_{0}_{1}", ((int)this.type + 1).ToString ("D2"), gachaId.ToString ("D2")),
			         string.Format ("_{0}_{1}", ((int)this.type + 1).ToString ("D2"), (gachaId / 10 + 1).ToString ("D2")));

		// A single-only or multi-only gacha centres its one button at x 0; otherwise the two
		// buttons sit at -120 and +120.
		if (gachaData.IsSingle ()) {
			this.singleButton.gameObject.SetActive (true);
			this.multiButton.gameObject.SetActive (false);
			RectTransform rt = this.singleButton.transform as RectTransform;

			rt.anchoredPosition = new Vector2 (0, rt.anchoredPosition.y);

		} else if (gachaData.IsMulti ()) {
			this.singleButton.gameObject.SetActive (false);
			this.multiButton.gameObject.SetActive (true);

			RectTransform rt = this.multiButton.transform as RectTransform;
			rt.anchoredPosition = new Vector2 (0, rt.anchoredPosition.y);

		} else {
			this.singleButton.gameObject.SetActive (true);
			this.multiButton.gameObject.SetActive (true);


			RectTransform rt = this.singleButton.transform as RectTransform;
			rt.anchoredPosition = new Vector2 ( -120, rt.anchoredPosition.y);


			rt = this.multiButton.transform as RectTransform;
			rt.anchoredPosition = new Vector2 (120, rt.anchoredPosition.y);
		}

		// A gacha whose limit is reached keeps its buttons but greys them and makes them
		// non-interactive.
		EnableButton(!gachaData.IsLimit()); 

		multiButton.onClick.AddListener (multiAction);
		singleButton.onClick.AddListener (singleAction);

		// New panels start hidden and touch-blocked; the list fades in only the selected one.
		UIView (false);
	}

	/// <summary>
	/// ガチャ限定枠の残りの回数を表示,非表示
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	/// <param name="limitCount">Limit count.</param>
	public void EnabledLimitCount(bool isEnabled, int limitCount = 0){
		// The text and its parent's Image background are shown or hidden together.
		limitCountText.enabled = isEnabled;
		limitCountText.transform.parent.gameObject.GetComponent<Image>().enabled = isEnabled; 


		// Positive counts show "N more times" (あと N 回). Zero shows sold out. A negative count also
		// shows sold out and logs an error.
		if (limitCount > 0) {
			limitCountText.text = "あと" + limitCount.ToString () + "回";	
		} else if (limitCount == 0) {
			limitCountText.text = "売り切れ"; 
		} else {
			limitCountText.text = "売り切れ"; 
			Debug.LogError ("gacha limit over");
		}

	}


	/// <summary>
	/// Enables the button.
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	public void EnableButton(bool isEnable){

		// Turning interactable off alone does not change the colour here, so the tint is set
		// explicitly to match.
		multiButton.interactable = isEnable;
		singleButton.interactable = isEnable;

		if (isEnable) {
			multiButton.GetComponent<Image> ().color = Color.white;
			singleButton.GetComponent<Image> ().color = Color.white;
		} else {
			//! ガチャを引けないときはボタンを暗くする
			multiButton.GetComponent<Image> ().color = Color.grey;
			singleButton.GetComponent<Image> ().color = Color.grey;
		}

	}


	/// <summary>
	/// ストアコインタッチ
	/// </summary>
	private void TouchStoreCoinButton() {
		if (onPlayStoreCoinGacha != null) {
			onPlayStoreCoinGacha ();
		}
	}

	/// <summary>
	/// マネータッチ
	/// </summary>
	private void TouchMoneyButton()
	{
		if (onPlayMoneyGacha !=  null) {
			onPlayMoneyGacha ();
		}
	}

	/// <summary>
	/// ストアコイン連続ガチャタッチ
	/// </summary>
	private void ContinuityTouchStoreCoinButton() {
		if (onContinuityPlayStoreCoinGacha != null) {
			onContinuityPlayStoreCoinGacha ();
		}
	}

	/// <summary>
	/// マネー連続ガチャタッチ
	/// </summary>
	private void ContinuityTouchMoneyButton()
	{
		if (onContinuityPlayMoneyGacha !=  null) {
			onContinuityPlayMoneyGacha();
		}
	}

	/// <summary>
	/// Taps are ignored until the panel is fully shown. Then the detail modal opens for this
	/// panel's id and its mapped GachaData type.
	/// </summary>
	public void TouchContentButton()
	{
		if (!GetButtonEnable()) {
			return;
		}

		GachaData.Type gachaDataType = GetGachaDataType (type);
		ModalGachaDetail.Open (id, gachaDataType);
	}

	/// <summary>
	/// Reads GachaData again rather than using cached data, so the answer reflects the current
	/// limit state.
	/// </summary>
	public bool CheckCanPlay()
	{
		GachaData.Type gachaDataType = GetGachaDataType (type);
		GachaData.Data gachaData = GachaData.Get(gachaDataType, id);
		return !gachaData.IsLimit();
	}

	/// <summary>
	/// Only tints the banner; the buttons' interactable state is handled by EnableButton.
	/// </summary>
	public void Enable(bool isEnable)
	{
		if (isEnable) {
			banner.color = Color.white;
		} else {
			banner.color = Color.grey;
		}
	}

	public bool GetButtonEnable()
	{
		// GetComponentInChildren also checks hideUI itself, so this is the first renderer found
		// there.
		CanvasRenderer cr = hideUI.GetComponentInChildren<CanvasRenderer>();
		// Exact comparison: any alpha other than 1, including partway through a fade, counts as
		// disabled.
		return cr.GetColor().a == 1.0f;
	}
	
	public void UIFade(bool isEnable)
	{
		CanvasRenderer[] canvasRenderers = hideUI.GetComponentsInChildren<CanvasRenderer>();

		// Running tweens are stopped before new ones are added, so a new fade does not run
		// alongside an unfinished one on the same object.
		if(this.infoText.GetComponent<MyTween>()) {
			this.infoText.GetComponent<MyTween>().Stop();
			this.infoText.transform.parent.GetComponent<MyTween>().Stop();
		}

		// The touch blind is active whenever the panel is being hidden and inactive while it is
		// shown.
		touchBlind.SetActive(!isEnable);

		if( isEnable )
		{
			MyTween.Add(this.infoText.gameObject, 0.5f, 0f, MyTween.Loop.ONCE).FadeIn();
			MyTween.Add(this.infoText.transform.parent.gameObject, 0.5f, 0f, MyTween.Loop.ONCE).FadeIn();
		} else {
			MyTween.Add(this.infoText.gameObject, 0.5f, 0f, MyTween.Loop.ONCE).FadeOut();
			MyTween.Add(this.infoText.transform.parent.gameObject, 0.5f, 0f, MyTween.Loop.ONCE).FadeOut();
		}

		for(int i = 0; i < canvasRenderers.Length; i++)
		{
			GameObject go = canvasRenderers[i].gameObject;
			if(go.GetComponent<MyTween>() != null)
			{
				MyTween t = go.GetComponent<MyTween>();
				t.Stop();
			}
			if( isEnable )
			{
				// Fade-in of the hideUI renderers uses different timing arguments (0.3, 0.3) from
				// fade-out (0.5, 0).
				MyTween.Add(go, 0.3f, 0.3f, MyTween.Loop.ONCE).FadeIn();
			} else {
				MyTween.Add(go, 0.5f, 0, MyTween.Loop.ONCE).FadeOut();
			}
		}

		if(this.limitCountText.GetComponent<MyTween>()) {
			this.limitCountText.GetComponent<MyTween>().Stop();
			this.limitCountText.transform.parent.GetComponent<MyTween>().Stop();
		}

		if( isEnable )
		{
			MyTween.Add(this.limitCountText.gameObject, 0.5f, 0f, MyTween.Loop.ONCE).FadeIn();
			MyTween.Add(this.limitCountText.transform.parent.gameObject, 0.5f, 0f, MyTween.Loop.ONCE).FadeIn();
		} else {
			MyTween.Add(this.limitCountText.gameObject, 0.5f, 0f, MyTween.Loop.ONCE).FadeOut();
			MyTween.Add(this.limitCountText.transform.parent.gameObject, 0.5f, 0f, MyTween.Loop.ONCE).FadeOut();
		}
	}

	/// <summary>
	/// Same sequence as UIFade, but with 0.001 durations and no extra timing, so the state changes
	/// almost immediately. It is used on setup and on re-enable, where no animation is wanted.
	/// </summary>
	public void UIView(bool isEnable)
	{
		CanvasRenderer[] canvasRenderers = hideUI.GetComponentsInChildren<CanvasRenderer>();

		if(this.infoText.GetComponent<MyTween>()) {
			this.infoText.GetComponent<MyTween>().Stop();
			this.infoText.transform.parent.GetComponent<MyTween>().Stop();
		}

		touchBlind.SetActive(!isEnable);

		if( isEnable )
		{
			MyTween.Add(this.infoText.gameObject, 0.001f, 0f, MyTween.Loop.ONCE).FadeIn();
			MyTween.Add(this.infoText.transform.parent.gameObject, 0.001f, 0f, MyTween.Loop.ONCE).FadeIn();
		} else {
			MyTween.Add(this.infoText.gameObject, 0.001f, 0f, MyTween.Loop.ONCE).FadeOut();
			MyTween.Add(this.infoText.transform.parent.gameObject, 0.001f, 0f, MyTween.Loop.ONCE).FadeOut();
		}

		for(int i = 0; i < canvasRenderers.Length; i++)
		{
			GameObject go = canvasRenderers[i].gameObject;
			if(go.GetComponent<MyTween>() != null)
			{
				MyTween t = go.GetComponent<MyTween>();
				t.Stop();
			}
			if( isEnable )
			{
				MyTween.Add(go, 0.001f, 0f, MyTween.Loop.ONCE).FadeIn();
			} else {
				MyTween.Add(go, 0.001f, 0f, MyTween.Loop.ONCE).FadeOut();
			}
		}

		if(this.limitCountText.GetComponent<MyTween>()) {
			this.limitCountText.GetComponent<MyTween>().Stop();
			this.limitCountText.transform.parent.GetComponent<MyTween>().Stop();
		}

		if( isEnable )
		{
			MyTween.Add(this.limitCountText.gameObject, 0.001f, 0f, MyTween.Loop.ONCE).FadeIn();
			MyTween.Add(this.limitCountText.transform.parent.gameObject, 0.001f, 0f, MyTween.Loop.ONCE).FadeIn();
		} else {
			MyTween.Add(this.limitCountText.gameObject, 0.001f, 0f, MyTween.Loop.ONCE).FadeOut();
			MyTween.Add(this.limitCountText.transform.parent.gameObject, 0.001f, 0f, MyTween.Loop.ONCE).FadeOut();
		}
	}

	/// <summary>
	/// Ticket, Normal and Rare map to their own GachaData types; every other kind, including Event
	/// and Dummy1, maps to Event.
	/// </summary>
	private GachaData.Type GetGachaDataType(GachaUIList.GachaKind kind)
	{

		if ( kind == GachaUIList.GachaKind.Ticket ) {
			return GachaData.Type.Ticket;
		} else {
			return (kind == GachaUIList.GachaKind.Normal) ? GachaData.Type.Normal : ( (kind == GachaUIList.GachaKind.Rare) ? GachaData.Type.Rare : GachaData.Type.Event);		
		}
	}
}
