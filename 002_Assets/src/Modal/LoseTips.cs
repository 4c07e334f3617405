/*
 * Shows a defeat tips modal. Open creates the "LoseTipsPanel" modal and fills it at once through
 * LoadTips, which sets the tip text for the current chapter, stage and event and assigns the
 * sprites. The two touch handlers play a sound and change scene. The gacha handler also requests
 * gacha settings and loads each section that is present into GachaData.
 */
using UnityEngine;
using UnityEngine.UI;


/**
 * @brief 終了ダイアログ管理クラス
 */
public class LoseTips : ModalBase
{

	public Text  loseTipsText;
	public Image person;
	public Image title;
	public Image button;

	public static LoseTips Open(GameObject other = null)
	{
		LoseTips modal = Open<LoseTips>("LoseTipsPanel", other);

		// The panel is filled before it is returned, so callers get a modal that already shows its
		// content.
		modal.LoadTips();
		return modal;
	}

	public void LoadTips () 
	{
		Debug.Log ("LoadTips");

		// TIPSスプレッドシート結果
		loseTipsText.text = TipsData.Get(GlobalData.Get().chapterId + 1, GlobalData.Get().stageId + 1, GlobalData.Get().eventId);


		//敗北演出ON時はランダムでイラスト表示
		if (GlobalData.Get().effect_switch == 1) {
			// The integer Range excludes its upper bound, so id is 1 to 6. For example, 3 is
			// formatted as "battle_person_03".
			int id = UnityEngine.Random.Range(1,7);

			//敗北イラスト読み込み
			person.sprite = SpriteManager.GetSprite (SpriteManager.Atlas.BattleBattle, "battle_person_" + id.ToString("D2"));
			// The image is resized to the chosen sprite's own pixel size.
			person.SetNativeSize ();
		} else {
			// With the effect off, the person image is hidden and gets no sprite.
			person.gameObject.SetActive(false);
		}

		//タイトル画像読み込み 
		title.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.BattleBattle, "tips_text");
		button.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.Map, "map_bt_04");

	}



	//! バトルからの戻るボタン
	public void TouchWindow()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Map");
	}

	//! ガチャ画面への遷移ボタン
	public void TouchGachaBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);	
		
		// ガチャ設定データ取得
		SingletonMonoBehaviour<APIConnector>.Instance.WWW(
			UrlDefine.Get(UrlDefine.Kind.GACHA_SETTING_USERDATA),
			null,
			(str) => {
				JSONObject json = new JSONObject(str);

				// ガチャ台詞など
				JSONObject gacha_settings = json.GetField("gacha_settings");
				// Each section is optional, and a missing field leaves the matching GachaData
				// content unchanged.
				if (gacha_settings != null) {
					GachaData.Load(gacha_settings);
				} 

				// ガチャ抽選限界データ一覧
				gacha_settings = json.GetField("gacha_limit_settings");
				if (gacha_settings != null) {
					GachaData.LoadLimitMaster(gacha_settings);
				}

				// ガチャ抽選限界データ一覧(ユーザー向け)
				gacha_settings = json.GetField("user_limit_datas");
				if (gacha_settings != null) {
					GachaData.LoadLimitUser(gacha_settings);
				}
			},
			null
		);
		// The scene change starts right after the request is sent, without waiting for the
		// callback to run.
		SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Gacha");
	}
	 
}
