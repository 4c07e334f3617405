/*
 * Second stage selection dialog, where the player picks battle items and starts the battle. Open
 * stores the chapter, stage and team id and calls LoadData, which fills the cost, item counts,
 * both timed buff labels, the shared info panel and the remembered toggles, then sets loadEnd so
 * Update starts ticking the buff countdowns. item_on holds one flag per item index i, tied to
 * inventory key i+1001. TouchGameStart checks master data, cost and event limits, then sends two
 * chained server requests before subtracting cost, consuming items and loading the Battle scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ModalStageSelectSecond : ModalStageSelectBase
{
	/// <summary>
	/// Shown in a countdown label while its buff is not active.
	/// </summary>
	private const string NO_TIME = "-- : --";

	private const string INFINITE_TEXT_OFF = "ツカレナイン未発動";

	private const string INFINITE_TEXT_ON = "ツカレナイン発動中";

	private const string COIN_EP_DOUBLE_TEXT_OFF = "2バイモラエール未発動";

	private const string COIN_EP_DOUBLE_TEXT_ON = "2バイモラエール発動中";

	public Text stageCost;

	public Text coinEpDoubleText;

	public Text coinEpDoubleTimeText;

	public Text InfiniteSCPText;

	public Text InfiniteSCPTimeText;

	public Image[] items;

	public GameObject[] itemChecks;

	/// <summary>
	/// Selection flag per item index; index i matches items[i], itemChecks[i] and inventory key
	/// i+1001. Index 5 is tied to the infinite stage cost buff, and index 6 to the coin and EP
	/// double buff.
	/// </summary>
	public List<bool> item_on;

	public Toggle BattleItemRemember;

	public Toggle AutoButtonRemember;

	private int chapter_id;

	private int stage_id;

	private StageMapData.Data stageData;

	private int selectedTeamId;

	/// <summary>
	/// Blocks a second TouchGameStart while a start is in progress; only the not-enough-points
	/// branch clears it.
	/// </summary>
	private bool touchBtn;

	private bool loadEnd;

	/// <summary>
	/// Whole seconds remaining, refreshed each frame by UpdateInfiniteScpTime.
	/// </summary>
	private float drawUntileInfiniteTime;

	private bool updateInfiniteTimeFlg;

	/// <summary>
	/// Set while item 5 is selected in this dialog, so the stage costs nothing even before the buff
	/// is active.
	/// </summary>
	private bool infiniteScpTimeFlg;

	private float drawUntileCoinEpDoubleTime;

	private bool updateCoinEpDoubleTimeFlg;

	[SerializeField]
	private Image image_dotline_horizon_1;

	[SerializeField]
	private Image image_dotline_horizon_2;

	[SerializeField]
	private Image[] list_image_items_icon;

	[SerializeField]
	private Image[] list_image_items_num_bg;

	/// <summary>
	/// Sprite names for list_image_items_icon, matched by index.
	/// </summary>
	private string[] list_image_items_string = new string[]
	{
		"item_01",
		"item_02",
		"item_03",
		"item_04",
		"item_05",
		"item_1006",
		"item_1007"
	};

	/// <summary>
	/// Stops HealStageCostPoint from running again until the heal request returns or payment fails.
	/// </summary>
	private bool tapButton;

	public static void Open(int chapter_id, int stage_id, int selectedTeamId, GameObject other = null)
	{
		ModalStageSelectSecond modalStageSelectSecond = ModalBase.OpenOnce<ModalStageSelectSecond>("ModalStageSelectSecond", other);
		if (modalStageSelectSecond != null)
		{
			modalStageSelectSecond.chapter_id = chapter_id;
			modalStageSelectSecond.stage_id = stage_id;
			modalStageSelectSecond.selectedTeamId = selectedTeamId;
			modalStageSelectSecond.LoadData();
		}
	}

	public override void Update()
	{
		// Countdowns run only after LoadData has finished, each while its flag is on; a flag turns
		// off once its remaining time reaches zero.
		if (this.loadEnd)
		{
			if (this.updateInfiniteTimeFlg)
			{
				this.UpdateInfiniteScpTime();
				this.UpdateInfiniteScpTimeView();
			}
			if (this.updateCoinEpDoubleTimeFlg)
			{
				this.UpdateCoinEpDoubleTime();
				this.UpdateCoinEpDoubleTimeView();
			}
		}
		base.Update();
	}

	private void LoadData()
	{
		StageData.Data stageData;
		if (GlobalData.Get().eventId > 0)
		{
			this.stageData = EventStageMapData.Get(this.stage_id, this.chapter_id);
			stageData = EventStageData.Get(this.stage_id, this.chapter_id);
		}
		else
		{
			this.stageData = StageMapData.GetNormalData(this.stage_id, this.chapter_id);
			stageData = StageData.Get(this.stage_id, this.chapter_id);
			if (this.stage_id == 1 && this.chapter_id == 0)
			{
				GlobalData.Get().checkTutorialFlag(30);
			}
		}
		// While the infinite stage cost time is active, the cost label shows fixed text instead of
		// a number.
		if (GlobalData.Get().infinite_scp_time_flg)
		{
			this.stageCost.text = "無し";
		}
		else
		{
			this.stageCost.text = this.stageData.stage_cost.Get().ToString();
		}
		for (int i = 0; i < this.items.Length; i++)
		{
			Text componentInChildren = this.items[i].GetComponentInChildren<Text>();
			if (!(componentInChildren == null))
			{
				// Item index i maps to inventory key i+1001; for example, items[5] maps to key
				// 1006.
				int num = i + 1000 + 1;
				if (GlobalData.Get().use_item_have_number.ContainsKey(num))
				{
					int num2 = GlobalData.Get().use_item_have_number[num];
					componentInChildren.text = num2.ToString();
					// A button is disabled when stock is zero, and for keys 1006 or 1007 while
					// that buff is already running; a missing key logs an error and shows 0.
					if (GlobalData.Get().use_item_have_number[num] == 0)
					{
						this.items[i].GetComponent<Button>().SetInteractiveWithColor(false);
					}
					if (num == 1006 && GlobalData.Get().infinite_scp_time_flg)
					{
						this.items[i].GetComponent<Button>().SetInteractiveWithColor(false);
					}
					else if (num == 1007 && GlobalData.Get().coin_ep_double_time_flg)
					{
						this.items[i].GetComponent<Button>().SetInteractiveWithColor(false);
					}
				}
				else
				{
					Debug.LogError("not key:" + num);
					componentInChildren.text = "0";
					this.items[i].GetComponent<Button>().SetInteractiveWithColor(false);
				}
			}
		}
		// A running buff shows its on text and starts its countdown; otherwise the off text and
		// NO_TIME are shown.
		if (GlobalData.Get().infinite_scp_time_flg)
		{
			this.InfiniteSCPText.text = "ツカレナイン発動中";
			this.updateInfiniteTimeFlg = true;
		}
		else
		{
			this.InfiniteSCPText.text = "ツカレナイン未発動";
			this.InfiniteSCPTimeText.text = "-- : --";
			this.updateInfiniteTimeFlg = false;
		}
		if (GlobalData.Get().coin_ep_double_time_flg)
		{
			this.coinEpDoubleText.text = "2バイモラエール発動中";
			this.updateCoinEpDoubleTimeFlg = true;
		}
		else
		{
			this.coinEpDoubleText.text = "2バイモラエール未発動";
			this.coinEpDoubleTimeText.text = "-- : --";
			this.updateCoinEpDoubleTimeFlg = false;
		}
		// Images are set up before data, because the data step reads the icon dictionary built by
		// the images step.
		this.SetupStageInfoImages();
		this.SetupStageInfoData(this.stageData, stageData);
		GlobalData instance = GlobalData.Get();
		if (instance.getBattleItemRememberFlag())
		{
			this.BattleItemRemember.isOn = true;
			// Restores remembered selections, skipping indices 5 and 6, which are never stored,
			// and items now out of stock.
			for (int i = 0; i < instance.battle_item_on_list.Count; i++)
			{
				int num3 = instance.battle_item_on_list[i];
				if (num3 == 5 || num3 == 6)
				{
					continue;
				}
				if (instance.use_item_have_number[num3 + 1000 + 1] == 0)
				{
					continue;
				}
				this.item_on[num3] = true;
				this.SetButtonData(num3);
			}
		}
		else
		{
			this.BattleItemRemember.isOn = false;
			// When remembering is off, the stored list is cleared.
			instance.resetBattleItemRememberList();
		}
		if (instance.getAutoButtonRememberFlag())
		{
			this.AutoButtonRemember.isOn = true;
		}
		else
		{
			this.AutoButtonRemember.isOn = false;
		}
		// Lets Update start running the countdowns.
		this.loadEnd = true;
	}

	protected override void SetupStageInfoImages()
	{
		base.SetupStageInfoImages();
		this.image_dotline_horizon_1.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "LineDot1", "map/map_dialog");
		this.image_dotline_horizon_2.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "LineDot1", "map/map_dialog");
		// list_image_items_icon may have at most seven entries, matching list_image_items_string
		// by index.
		for (int i = 0; i < this.list_image_items_icon.Length; i++)
		{
			this.list_image_items_icon[i].sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, this.list_image_items_string[i], "shop/item");
		}
		for (int j = 0; j < this.items.Length; j++)
		{
			this.items[j].sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "itembattle_under", "map/map");
		}
		for (int k = 0; k < this.list_image_items_num_bg.Length; k++)
		{
			this.list_image_items_num_bg[k].sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "itemnum_under", "map/map");
		}
		for (int l = 0; l < this.itemChecks.Length; l++)
		{
			this.itemChecks[l].GetComponent<Image>().sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "Check2", "map/map_dialog");
		}
	}

	/// <summary>
	/// Returns false when the stage's master data cannot start a battle: enemy base level 0, no
	/// enemies, or a base unit built with kind 4 whose max HP is not positive.
	/// </summary>
	private bool CheckStageMasterData()
	{
		StageData.Data data;
		if (GlobalData.Get().eventId > 0)
		{
			data = EventStageData.Get(this.stage_id, this.chapter_id);
		}
		else
		{
			data = StageData.Get(this.stage_id, this.chapter_id);
		}
		if (data.enemy_base_lv == 0 || data.enemyData.Count == 0)
		{
			return false;
		}
		UnitData unitData = new UnitData();
		unitData.setData(data.enemy_base_id, 4, (int)data.enemy_base_lv);
		return unitData.max_hp > 0f;
	}

	/// <summary>
	/// Invalid data sends the player to Title before the double-tap guard is set. After that, the
	/// deck, item flags and chapter and stage ids are stored globally before any request is sent.
	/// </summary>
	public void TouchGameStart()
	{
		if (!this.CheckStageMasterData())
		{
			GameStrings instance = GameStrings.GetInstance();
			ModalMessage.Open(instance.GetString("ERROR_DATA_MISMATCH_TITLE"), instance.GetString("ERROR_DATA_MISMATCH_MESSAGE"), delegate
			{
				SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Title");
			}, null, null);
			return;
		}
		if (this.touchBtn)
		{
			return;
		}
		this.touchBtn = true;
		SortieDeckContainer sortieDeckData = GlobalData.Get().GetSortieDeckData();
		sortieDeckData.SetMainDeck(this.selectedTeamId);
		GlobalData.Get().SetSortieDeckData(sortieDeckData);
		this.SetItems();
		GlobalData.Get().chapterId = this.stageData.chapter_id;
		GlobalData.Get().stageId = this.stageData.stage_id;
		int sub_stage_cost_point = this.stageData.stage_cost.Get();
		// The local cost becomes zero while the buff is active or item 5 is selected, while the
		// request below still sends the stage's full cost.
		if (GlobalData.Get().infinite_scp_time_flg || this.infiniteScpTimeFlg)
		{
			sub_stage_cost_point = 0;
		}
		Debug.Log(string.Concat(new object[]
		{
			"Battle Start :   chapter : ",
			GlobalData.Get().chapterId,
			"   stage : ",
			GlobalData.Get().stageId
		}));
		SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
		// With enough points, event stages must also pass CheckEventStageLimit and the toggles are
		// saved. Then SORTIE_MAIN_FLAG is sent with team_id, and on its success COST_STAGE_POINT
		// is sent with the stage, chapter, event and item list.
		if (GlobalData.Get().stage_cost_point >= sub_stage_cost_point)
		{
			if (GlobalData.Get().eventId > 0 && !this.CheckEventStageLimit())
			{
				return;
			}
			GlobalData.Get().setBattleItemRememberFlag(this.BattleItemRemember.isOn);
			GlobalData.Get().setAutoButtonRememberFlag(this.AutoButtonRemember.isOn);
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("team_id", this.selectedTeamId.ToString());
			SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.SORTIE_MAIN_FLAG), dictionary, delegate(string mainDeckstr)
			{
				Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
				dictionary2.Add("cost_stage_point", this.stageData.stage_cost.Get().ToString());
				dictionary2.Add("stage_id", GlobalData.Get().stageId.ToString());
				dictionary2.Add("chapter_id", GlobalData.Get().chapterId.ToString());
				dictionary2.Add("event_id", GlobalData.Get().eventId.ToString());
				dictionary2.Add("use_item", GlobalData.Get().GetUseBattleItemList());
				SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.COST_STAGE_POINT), dictionary2, delegate(string str)
				{
					// Only after both responses are the local points reduced, the selected items
					// consumed, and the reply's buff data loaded.
					SingletonMonoBehaviour<CalcStageCostPoint>.Instance.AddStageCostPoint(-sub_stage_cost_point);
					this.CostItems();
					SingletonMonoBehaviour<SceneTransition>.Instance.LoadLevel("Battle");
					GlobalData.Get().LoadActhiveBuffItem(str);
				}, null);
			}, null);
		}
		else
		{
			// Without enough points, a paid refill is offered through HealStageCostPoint and
			// another start tap is allowed.
			GameStrings instance2 = GameStrings.GetInstance();
			ModalSelectYesNo.Open(instance2.GetString("NOT_ENOUGH_STAMINA_TITLE"), instance2.GetString("NOT_ENOUGH_STAMINA_MESSAGE", new object[]
			{
				GlobalData.Get().HEAL_HP_COST
			}), new Action(this.HealStageCostPoint), null, false, null);
			this.touchBtn = false;
		}
	}

	public void TouchItemButton(int item_id)
	{
		// Toggles the selection and updates the label and check mark, then keeps
		// battle_item_on_list in step. Items 5 and 6 are never remembered, and the Contains checks
		// keep the list free of duplicates.
		this.item_on[item_id] = !this.item_on[item_id];
		this.SetButtonData(item_id);
		GlobalData instance = GlobalData.Get();
		if (this.item_on[item_id])
		{
			if (item_id != 5 && item_id != 6 && !instance.battle_item_on_list.Contains(item_id))
			{
				instance.battle_item_on_list.Add(item_id);
			}
		}
		else if (item_id != 5 && item_id != 6 && instance.battle_item_on_list.Contains(item_id))
		{
			instance.battle_item_on_list.Remove(item_id);
		}
	}

	/// <summary>
	/// Plays a sound, then shows stock minus one while selected (3 owned shows 2) or the full stock
	/// when not, and sets the check mark. For item 5 it also switches the cost label and
	/// infiniteScpTimeFlg. If the button has no Text child, it returns before any of this.
	/// </summary>
	private void SetButtonData(int item_id)
	{
		if (this.item_on[item_id])
		{
			SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_OK);
			Text componentInChildren = this.items[item_id].GetComponentInChildren<Text>();
			if (componentInChildren == null)
			{
				return;
			}
			componentInChildren.text = (GlobalData.Get().use_item_have_number[item_id + 1000 + 1] - 1).ToString();
			this.itemChecks[item_id].SetActive(true);
		}
		else
		{
			SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.BUTTON_CANCEL);
			Text componentInChildren2 = this.items[item_id].GetComponentInChildren<Text>();
			if (componentInChildren2 == null)
			{
				return;
			}
			componentInChildren2.text = GlobalData.Get().use_item_have_number[item_id + 1000 + 1].ToString();
			this.itemChecks[item_id].SetActive(false);
		}
		if (item_id == 5)
		{
			if (this.item_on[item_id])
			{
				this.stageCost.text = "無し";
				this.infiniteScpTimeFlg = true;
			}
			else
			{
				this.stageCost.text = this.stageData.stage_cost.Get().ToString();
				this.infiniteScpTimeFlg = false;
			}
		}
	}

	/// <summary>
	/// Returns true when the event has no group list or its first id is 0. Otherwise every deck
	/// slot with kind &gt;= 0 must match: by group_id for event type 0, or by a composite id for
	/// type 1. The first failing unit shows limit_err_text and the method returns false.
	/// </summary>
	private bool CheckEventStageLimit()
	{
		EventStageLimitData.Data byEventID = EventStageLimitData.GetByEventID(GlobalData.Get().eventId);
		if (byEventID.group_ids == null || byEventID.group_ids.Count == 0 || byEventID.group_ids[0] == 0)
		{
			return true;
		}
		SortieDeck sortieDeck = GlobalData.Get().GetSortieDeckData().GetSortieDeck(this.selectedTeamId);
		for (int i = 0; i < sortieDeck.sortie_unit_id.Count; i++)
		{
			if (sortieDeck.sortie_unit_kind[i] >= 0)
			{
				UnitData unitData = GlobalData.Get().GetUnitData(sortieDeck.sortie_unit_id[i], sortieDeck.sortie_unit_kind[i]);
				if (byEventID.event_type == 0)
				{
					if (!byEventID.group_ids.Contains(unitData.group_id))
					{
						ModalMessage.Open(string.Empty, byEventID.limit_err_text, null, null, null);
						return false;
					}
				}
				else if (byEventID.event_type == 1)
				{
					// Composite id is (kind+1)*100000 + (id+1); for example, kind 0 and id 41 give
					// 100042.
					int num = (unitData.kind + 1) * 100000 + (unitData.id + 1);
					if (!byEventID.group_ids.Contains(num))
					{
						ModalMessage.Open(string.Empty, byEventID.limit_err_text, null, null, null);
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Sets use flag i+1001 for each selected item and logs one event per item; stock is reduced
	/// later by CostItems.
	/// </summary>
	private void SetItems()
	{
		for (int i = 0; i < this.item_on.Count; i++)
		{
			if (this.item_on[i])
			{
				GlobalData.Get().use_item_flag[1000 + i + 1] = true;
				ItemData.Data data = ItemData.Get(i);
				if (GlobalData.Get().gaObj != null)
				{
					GlobalData.Get().gaObj.LogEvent("Item", "UseItem", "ItemName : " + data.name, 1L);
				}
				BindingMetaps.sendEvent("UseItem", "ItemName:" + data.name, 1);
			}
		}
	}

	/// <summary>
	/// Runs only after COST_STAGE_POINT succeeds. It removes one of each selected item and adds one
	/// to that item's use counter, whose key must already exist.
	/// </summary>
	private void CostItems()
	{
		for (int i = 0; i < this.item_on.Count; i++)
		{
			if (this.item_on[i])
			{
				GlobalData instance = GlobalData.Get();
				int key = i + 1000 + 1;
				instance.addItem(key, -1);
				instance.use_item_counter[key] = instance.use_item_counter[key] + 1;
			}
		}
	}

	/// <summary>
	/// Refills stage cost points for HEAL_HP_COST store coins. Too few coins, or a false result
	/// from payStoreCoin, closes the yes/no modal by name and opens the coin shop, which refreshes
	/// map badges on close when a MapSceneManager exists. After a successful payment, the heal
	/// request adds max_stage_cost_point, closes the modal and shows a done message.
	/// </summary>
	private void HealStageCostPoint()
	{
		if (this.tapButton)
		{
			return;
		}
		if (GlobalData.Get().getStoreCoin() < GlobalData.Get().HEAL_HP_COST)
		{
			GameObject gameObject = GameObject.Find("ModalSelectYesNo");
			UnityEngine.Object.Destroy(gameObject);
			this.tapButton = false;
			Action callback_modal_close = null;
			GameObject gameObject2 = GameObject.Find("MapSceneManager");
			if (gameObject2 != null)
			{
				callback_modal_close = new Action(gameObject2.GetComponent<MapSceneManager>().RequestUpdateBadgeData);
			}
			ModalStoreCoinShop.Open(false, callback_modal_close, true, null);
			return;
		}
		this.tapButton = true;
		if (GlobalData.Get().payStoreCoin(GlobalData.Get().HEAL_HP_COST))
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("store_coin", GlobalData.Get().HEAL_HP_COST.ToString());
			SingletonMonoBehaviour<APIConnector>.Instance.WWW(UrlDefine.Get(UrlDefine.Kind.STAGE_COST_POINT_HEAL), dictionary, delegate(string str)
			{
				SingletonMonoBehaviour<CalcStageCostPoint>.Instance.AddStageCostPoint(GlobalData.Get().max_stage_cost_point);
				GameObject gameObject = GameObject.Find("ModalSelectYesNo");
				UnityEngine.Object.Destroy(gameObject);
				GameStrings instance = GameStrings.GetInstance();
				ModalMessage.Open(instance.GetString("DONE_STAMINA_FULLHEAL_TITLE"), instance.GetString("DONE_STAMINA_FULLHEAL_MESSAGE"), null, null, null);
				SingletonMonoBehaviour<SoundManager>.Instance.playSe(SoundManager.SE.LEVELUP);
				this.tapButton = false;
			}, null);
			BindingMetaps.sendSpend("HealHP", "n", GlobalData.Get().HEAL_HP_COST);
		}
		else
		{
			GameObject gameObject2 = GameObject.Find("ModalSelectYesNo");
			UnityEngine.Object.Destroy(gameObject2);
			this.tapButton = false;
			Action callback_modal_close2 = null;
			GameObject gameObject3 = GameObject.Find("MapSceneManager");
			if (gameObject3 != null)
			{
				callback_modal_close2 = new Action(gameObject3.GetComponent<MapSceneManager>().RequestUpdateBadgeData);
			}
			ModalStoreCoinShop.Open(false, callback_modal_close2, true, null);
		}
	}

	private void UpdateInfiniteScpTime()
	{
		// Whole seconds remaining until infinite_scp_time, truncated toward zero. At zero or
		// below, the labels revert, the countdown stops, and item 5's button is enabled again.
		TimeSpan timeSpan = GlobalData.Get().infinite_scp_time.Subtract(GlobalData.Get().NowDateTime);
		long num = this.TicksToSecond(timeSpan.Ticks);
		this.drawUntileInfiniteTime = num;
		if (num <= 0L && this.InfiniteSCPTimeText != null)
		{
			this.InfiniteSCPText.text = "ツカレナイン未発動";
			this.InfiniteSCPTimeText.text = "-- : --";
			this.updateInfiniteTimeFlg = false;
			this.items[5].GetComponent<Button>().SetInteractiveWithColor(true);
		}
	}

	private void UpdateInfiniteScpTimeView()
	{
		if (this.updateInfiniteTimeFlg && this.InfiniteSCPTimeText != null)
		{
			// For example, 125 seconds shows as 02:05.
			float num = this.drawUntileInfiniteTime / 60f;
			string text = Mathf.FloorToInt(num).ToString("D2") + ":" + Mathf.FloorToInt(this.drawUntileInfiniteTime % 60f).ToString("D2");
			this.InfiniteSCPTimeText.text = text;
		}
	}

	private void UpdateCoinEpDoubleTime()
	{
		// Works like the infinite countdown but for coin_ep_double_time, and also resets the cost
		// label and re-enables item 6.
		TimeSpan timeSpan = GlobalData.Get().coin_ep_double_time.Subtract(GlobalData.Get().NowDateTime);
		long num = this.TicksToSecond(timeSpan.Ticks);
		this.drawUntileCoinEpDoubleTime = num;
		if (num <= 0L && this.coinEpDoubleTimeText != null)
		{
			this.coinEpDoubleText.text = "2バイモラエール未発動";
			this.coinEpDoubleTimeText.text = "-- : --";
			this.updateCoinEpDoubleTimeFlg = false;
			this.stageCost.text = this.stageData.stage_cost.Get().ToString();
			this.items[6].GetComponent<Button>().SetInteractiveWithColor(true);
		}
	}

	private void UpdateCoinEpDoubleTimeView()
	{
		if (this.updateCoinEpDoubleTimeFlg && this.coinEpDoubleTimeText != null)
		{
			float num = this.drawUntileCoinEpDoubleTime / 60f;
			string text = Mathf.FloorToInt(num).ToString("D2") + ":" + Mathf.FloorToInt(this.drawUntileCoinEpDoubleTime % 60f).ToString("D2");
			this.coinEpDoubleTimeText.text = text;
		}
	}

	private long TicksToSecond(long _ticks)
	{
		return _ticks / TimeSpan.TicksPerSecond;
	}

	/// <summary>
	/// Both remember toggles are saved before closing, so they persist even when no battle is
	/// started.
	/// </summary>
	public override void Close()
	{
		GlobalData.Get().setBattleItemRememberFlag(this.BattleItemRemember.isOn);
		GlobalData.Get().setAutoButtonRememberFlag(this.AutoButtonRemember.isOn);
		base.Close();
	}

	public override void GameRestart()
	{
		// Clears every item use flag, copying the keys before writing for the same enumeration
		// reason as in the first dialog.
		List<int> list = new List<int>(GlobalData.Get().use_item_flag.Keys);
		foreach (int current in list)
		{
			GlobalData.Get().use_item_flag[current] = false;
		}
	}
}
