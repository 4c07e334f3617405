/*
 * Builds and controls a modal waiting board for loading and downloading data. Create instantiates
 * the prefab under ModalCanvas, names it so the static Find and Delete can locate it by name, and
 * calls Init to hide every element. SetView, SetMasterView and SetUserView then show the text,
 * image, progress text and slider while keeping the retry text hidden, and each sets the loading
 * label from GameStrings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// データアセットの読み込みとダウンロードの待機ボード
/// </summary>
public class WaitingBord : MonoBehaviour {
	
	/// <summary>
	/// Scene lookup key; Find and Delete act on the first object found with this name.
	/// </summary>
	private static string OBJ_NAME = "WaitingBord";
	
	/// <summary>
	/// Loading... 等必要なテキスト的な情報と
	/// プログレスバー
	/// </summary>
	public Text loadingText;
	public Text retryText;
	public Text progressText;
	public Slider progressSlider;
	public Image charaImage;
	
	/// <summary>
	/// 待機ボードを生成
	/// 1度のみ、使いまわし
	/// </summary>
	public static WaitingBord Create(GameObject waitingBordObj)
	{	
		var retGameObj = (GameObject)UnityEngine.Object.Instantiate (waitingBordObj);

		// ここがトップレベルのRectTransform
		var canvas = GameObject.Find ("ModalCanvas").transform;
		// Throws if no ModalCanvas object exists in the scene.
		retGameObj.transform.SetParent (canvas);
		retGameObj.transform.localScale = Vector3.one;
		
		retGameObj.name = OBJ_NAME;
		var rectTransform = retGameObj.GetComponent<RectTransform>();
		rectTransform.position = Vector2.zero;
		rectTransform.anchoredPosition = Vector2.zero;
		// 画面から消さないように一応ほんの少し大きくしてますよっていう.
		rectTransform.sizeDelta = new Vector2(10.0f, 10.0f);
		
		// The prefab must carry a WaitingBord component, or Init fails on null.
		var retSelf = retGameObj.GetComponent<WaitingBord>();
		retSelf.Init();
		return retSelf;
	}
	
	public static void Delete()
	{
		var obj = GameObject.Find(OBJ_NAME);
		if (obj != null) {
			// Immediate destruction means a Find in the same frame already returns null.
			GameObject.DestroyImmediate (obj);
		}
	}
	public static WaitingBord Find(){
		var obj = GameObject.Find(OBJ_NAME);
		if (obj == null) {
			return null;
		}
		return obj.GetComponent<WaitingBord>();
	}
	
	public void Init()
	{
		loadingText.gameObject.SetActive(false);
		charaImage.gameObject.SetActive(false);
		retryText.gameObject.SetActive(false);
		progressText.gameObject.SetActive(false);
		progressSlider.gameObject.SetActive(false);
	}
	
	public void SetView(bool isProgress)
	{
		// Visibility is the same for either value; isProgress only chooses the label, with true
		// giving DATA_DOWNLOAD_ASSET and false giving DATA_LOAD_ASSET.
		if (isProgress) {
			loadingText.gameObject.SetActive(true);
			charaImage.gameObject.SetActive(true);
			retryText.gameObject.SetActive(false);
			progressText.gameObject.SetActive(true);
			progressSlider.gameObject.SetActive(true);
		} else {
			loadingText.gameObject.SetActive(true);
			charaImage.gameObject.SetActive(true);
			retryText.gameObject.SetActive(false);
			progressText.gameObject.SetActive(true);
			progressSlider.gameObject.SetActive(true);
		}
		this.loadingText.text = !isProgress ? GameStrings.GetInstance().GetString("DATA_LOAD_ASSET") : GameStrings.GetInstance().GetString("DATA_DOWNLOAD_ASSET");
	}
	
	public void SetMasterView(){
		loadingText.gameObject.SetActive(true);
		charaImage.gameObject.SetActive(true);
		retryText.gameObject.SetActive(false);
		progressText.gameObject.SetActive(true);
		progressSlider.gameObject.SetActive(true);
		this.loadingText.text = GameStrings.GetInstance().GetString("DATA_DOWNLOAD_MASTER");
	}
	
	public void SetUserView(){
		loadingText.gameObject.SetActive(true);
		charaImage.gameObject.SetActive(true);
		retryText.gameObject.SetActive(false);
		progressText.gameObject.SetActive(true);
		progressSlider.gameObject.SetActive(true);
		this.loadingText.text = GameStrings.GetInstance().GetString("DATA_DOWNLOAD_USER");
	}
}
