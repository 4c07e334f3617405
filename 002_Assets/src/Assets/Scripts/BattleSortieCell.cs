/*
 * Drives one unit sortie button in battle. SetData binds the cell to a unit record and sizes the
 * recast gauge. Update refills the gauge and enables or disables the button from recast, cost
 * points and which half of the sortie slots is active. SortieUnit spends the cost, spawns the ally
 * and restarts recast. getInterruptData and setInterruptData save and restore the ids and gauge
 * value so an interrupted battle can resume.
 */
using UnityEngine;
using UnityEngine.UI;
using GameDataEnum;

public class BattleSortieCell : MonoBehaviour {
	public Button button;
	public Slider slider;
	public Text costText;
	public GameObject fill;
	public Image typeImage;
	[SerializeField] protected Selectable selectable_attack_type_;
	[SerializeField] protected Image image_coll_time_mask_;
	public AutoModeManager autoModeManager;

	private bool initialize = false;

	//状態保存用変数
	private int kind  = -1;
	/// <summary>
	/// A unit_id of -1 means no unit is bound, and Update skips such cells. setInterruptData treats
	/// any negative id as an empty slot.
	/// </summary>
	private int unit_id = -1;
	private int sortie_id;
	private UnitData ud;
	public UnitData Unit { get { return ud; } }

	public void SetData(int kind, int unit_id, int sortie_id){
		Debug.Log("SetData : " + kind + "    id : " + unit_id);
		if (!initialize) {
			Initialize();
		}
		this.kind = kind;
		this.unit_id = unit_id;
		this.sortie_id = sortie_id;
		// kind 0 reads the normal unit table, and any other value reads the rare unit table.
		if (kind == 0)
			ud = GlobalData.Get().unit_data[unit_id];
		else {
			ud = GlobalData.Get().rare_unit_data[unit_id];
		}
		int baseLv = BaseLvProductSpeed.Get(GlobalData.Get().base_lv[4]).product_speed;//基地レベルによる補正
		// The gauge maximum is reproduct_speed scaled by the percentage from base_lv slot 4. For
		// example, reproduct_speed 20 with product_speed 80 gives maxValue 16.
		slider.maxValue = ((float)ud.reproduct_speed) * baseLv / 100;

		// The gauge starts at reproduct_speed, so when the base-level percentage is 100 or less
		// the unit begins fully recast.
		slider.value = ud.reproduct_speed;
		costText.text = ud.cost.Get().ToString() + "AP";
		costText.gameObject.SetActive(true);
		typeImage.gameObject.SetActive(true);
		typeImage.sprite = SpriteManager.GetSprite
			(SpriteManager.Atlas.None, "AttackTypeIcon" + (int)ud.attack_type, "common_icon");
		image_coll_time_mask_.sprite = SpriteManager.GetSprite
			(SpriteManager.Atlas.Battle, string.Format("chara_circle_gauge_{0}", (int)ud.attack_type));
	}

	//初期化
	private void Initialize() {
		if (initialize) return;
		fill.SetActive(false);
		costText.gameObject.SetActive(false);
		button.interactable = false;
		selectable_attack_type_.interactable = false;
		initialize = true;
	}

	// Update is called once per frame
	void Update () {
		if (!initialize) {
			Initialize();
			return;
		}

		GlobalData g = GlobalData.Get();
		if (g.BattlePause || g.gameEndFlag || unit_id == -1) {
			return;
		}

		//リキャスト
		if (slider.value < slider.maxValue) {
			slider.value += Time.deltaTime / g.game_speed;
		} else {
			if(fill.activeSelf)
				fill.SetActive (false);
		}

		// 出すパネルが上下逆なら、リキャスト中じゃなくても出せなくする
		if (g.gameMain == null ||
		    g.gameMain.firstLineIsAbove && sortie_id > g.SORTIE_UNIT_MAX/2 ||
		    !g.gameMain.firstLineIsAbove && sortie_id <= g.SORTIE_UNIT_MAX/2) {
			if (button.interactable) {
				button.interactable = false;
				selectable_attack_type_.interactable = false;
			}
		}


		//コストが足らない場合
		if (g.battle_cost_point.GetUncheck() < ud.cost.GetUncheck() && button.interactable) {
			button.interactable = false;
			selectable_attack_type_.interactable = false;

			//コストが足りて、ボタンが押せるようになった場合
		}else if (g.battle_cost_point.GetUncheck() >= ud.cost.GetUncheck() && !button.interactable
		          && slider.value >= slider.maxValue) {
			// 出すパネルが上下逆なら引っかからない
			if (g.gameMain == null ||
			    g.gameMain.firstLineIsAbove && sortie_id <= g.SORTIE_UNIT_MAX/2 ||
			    !g.gameMain.firstLineIsAbove && sortie_id > g.SORTIE_UNIT_MAX/2) {
				button.interactable = true;
				selectable_attack_type_.interactable = true;
				//チュートリアル進行
				if (!g.checkTutorialFlag(TutorialFlag.OWN_SORTIE2))
					g.checkTutorialFlag(TutorialFlag.OWN_SORTIE3);
			}
		}
	}

	//出撃処理が行えるかどうかの判定
	// falseならボタンを押すことが出来ない
	// trueなら出撃可能状態
	public bool IsSortieUnit(){
		// Applies the same cost and ally-limit checks as SortieUnit, adds the recast check, and
		// changes nothing.
		GlobalData g = GlobalData.Get();
		//コストが足らない場合
		if (g.battle_cost_point.GetUncheck() < ud.cost.GetUncheck()) {
			return false;
		}

		//攻撃ユニットの出撃数が限界の場合
		if (g.uManager.IsAllyCounterLimit()) {
			return false;
		}

		//リキャスト
		if (slider.value < slider.maxValue) {
			return false;
		}
		return true;
	}

	//タッチした時の処理
	public void TouchSortieCell()
	{
		if (autoModeManager.IsAuto) {
			autoModeManager.DispAutoModeText();
			return;
		}

		SortieUnit ();
	}

	//出撃処理
	// sortieできればtrueを返す
	public bool SortieUnit()
	{
		// Checks cost and the ally limit but not the recast gauge.
		GlobalData g = GlobalData.Get();
		SoundManager sm = SoundManager.Instance;
		//コストが足らない場合
		if (g.battle_cost_point.GetUncheck() < ud.cost.GetUncheck()) {
			return false;
		}

		UnitManager um = g.uManager;
		//攻撃ユニットの出撃数が限界の場合
		if (um.IsAllyCounterLimit())
		{
			//答えまでのユニット数を超えていれば一定時間表示を行う
			um.textSortieLimit.SetActive(true);
			um.textSortieLimit.GetComponent<CanvasRenderer>().SetColor(Color.white);
			MyTween.Add(um.textSortieLimit, 0.2f, 1).FadeOut();
			return false;
		}

		//ここまで来たら、ユニットの出撃を許可

		um.ally_counter++;		//キャラクター数を加算

		sm.playSe(SoundManager.SE.BUTTON_OK);

		button.interactable = false;
		selectable_attack_type_.interactable = false;

		um.addUnitAlly(unit_id, kind, sortie_id);
		g.battle_cost_point.Set(g.battle_cost_point.GetUncheck() - ud.cost.GetUncheck(), true);

		// Empties the gauge and shows the fill overlay, so Update begins recast from zero.
		slider.value = 0.0f;
		fill.SetActive (true);

		// キャラクターの音声
		sm.playCharaVoice(SoundManager.VOICE.SORTIE, ud.group_id);

		return true;
	}

	// リザルト用
	public JSONObject getInterruptData(){
		// Saves only the ids and gauge value. The unit record, cost text and icons are rebuilt
		// from these through SetData on restore.
		JSONObject jsonObject = new JSONObject();
		jsonObject.AddField ("uid",		unit_id);
		jsonObject.AddField ("kind",	kind);
		jsonObject.AddField ("sval",	slider.value);
		jsonObject.AddField ("sid",		sortie_id);

		return jsonObject;
	}
	// リザルト用
	public void setInterruptData(JSONObject s){
		unit_id				= int.Parse(s.GetField("uid").print());
		kind				= int.Parse(s.GetField("kind").print());
		sortie_id			= int.Parse(s.GetField("sid").print());

		Button button		= GetComponentInChildren<Button>();
		Image image 	    = button.transform.GetComponent<Image>();
		// A negative id restores an empty slot with a locked button and a placeholder portrait.
		// Otherwise SetData rebuilds the cell, and the saved gauge value then replaces the one
		// SetData set.
		if (unit_id < 0) {
			button.interactable = false;
			selectable_attack_type_.interactable = false;
			// キャラセットなし
			image.sprite = SpriteManager.GetSprite
				(SpriteManager.Atlas.CharaCircle, "chara_none_c", "_1_1");
		} else {
			Debug.Log ("set slider   kind : " + kind + "   unit_id : " + unit_id);
			SetData (kind, unit_id, sortie_id);
			slider.value = float.Parse(s.GetField("sval").print());
			if (slider.value >= slider.maxValue) {
				fill.SetActive (false);
			} else {
				fill.SetActive (true);
			}
			// For example, kind 0 with unit_id 4 gives "chara_1005_c" and "_1_1", while unit_id
			// 123 gives "chara_1124_c" and "_1_2".
			image.sprite = SpriteManager.GetSprite
				( SpriteManager.Atlas.CharaCircle, "chara_" + (kind+1) + (unit_id+1).ToString("D3") + "_c"
				, "_" + (kind+1) + "_" + ((unit_id/100)+1));
		}
	}
}
