/*
 * First stage selection dialog. Open creates the modal once, stores the chapter and stage, loads
 * the stage data into the shared info panel, and then builds a read-only sortie team view from the
 * saved deck. LoadData picks event or normal master data by GlobalData eventId, and it shows or
 * hides the favorite unit button according to the event's type. TouchNext passes the chapter, the
 * stage and the team view's centre deck id to the second dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalStageSelectFirst : ModalStageSelectBase
{
	public Text stageName;

	public Text clearTime;

	public Image clearMedal;

	private int chapter_id;

	private int stage_id;

	private StageMapData.Data stageData;

	public Transform sortieTeamPoint;

	private SortieTeam sortieTeam;

	[SerializeField]
	private Image image_dotline_horizon;

	[SerializeField]
	private Image image_decision_btn;

	[SerializeField]
	private Image image_decision_txt;

	[SerializeField]
	private Image image_favorite_unit_btn;

	public static void Open(int chapter_id, int stage_id, GameObject other = null)
	{
		ModalStageSelectFirst modalStageSelectFirst = ModalBase.OpenOnce<ModalStageSelectFirst>("ModalStageSelectFirst", other);
		// OpenOnce can return null, and then nothing is set up. The ids must be assigned before
		// LoadData, which reads them.
		if (modalStageSelectFirst != null)
		{
			modalStageSelectFirst.chapter_id = chapter_id;
			modalStageSelectFirst.stage_id = stage_id;
			modalStageSelectFirst.LoadData();
			modalStageSelectFirst.InitSortieTeam();
		}
	}

	private void LoadData()
	{
		StageData.Data stageData;
		// A positive eventId selects the event tables; otherwise the normal tables are used, and
		// chapter 0 stage 1 also checks tutorial flag 30.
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
		// Images are set up before data, because SetupStageInfoData needs the icon dictionary
		// built here.
		this.SetupStageInfoImages();
		EventStageLimitData.Data byEventID = EventStageLimitData.GetByEventID(GlobalData.Get().eventId);
		// Event type 0 hides the favorite unit button and type 1 shows it; any other value leaves
		// the button as it is.
		if (byEventID.event_type == 0)
		{
			this.image_favorite_unit_btn.gameObject.SetActive(false);
		}
		else if (byEventID.event_type == 1)
		{
			this.image_favorite_unit_btn.gameObject.SetActive(true);
		}
		this.SetupStageInfoData(this.stageData, stageData);
	}

	protected override void SetupStageInfoImages()
	{
		// The base icons are set first, then this dialog's extra sprites.
		base.SetupStageInfoImages();
		this.image_dotline_horizon.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "LineDot1", "map/map_dialog");
		this.image_decision_btn.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "BtnM2", "map/map_dialog");
		this.image_decision_txt.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "DecisionBtnTxt", "map/map_dialog");
		this.image_favorite_unit_btn.sprite = SpriteManager.GetSprite(SpriteManager.Atlas.None, "map_formation_confirmation", "map/map_dialog");
	}

	private void InitSortieTeam()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(SingletonMonoBehaviour<GameObjectManager>.Instance.GOLoad("Prefabs/Team/SortieTeamForSelect"));
		this.sortieTeam = gameObject.GetComponent<SortieTeam>();
		// The view is read-only here. The canvas RectTransform is given as BasePanel, and the view
		// is placed at sortieTeamPoint's origin before Init.
		this.sortieTeam.isEditable = false;
		Canvas componentInParent = base.gameObject.transform.GetComponentInParent<Canvas>();
		this.sortieTeam.BasePanel = componentInParent.gameObject.GetComponent<RectTransform>();
		this.sortieTeam.transform.SetParent(this.sortieTeamPoint, false);
		this.sortieTeam.transform.localPosition = Vector3.zero;
		SortieDeckContainer sortieDeckData = GlobalData.Get().GetSortieDeckData();
		this.sortieTeam.sortieDeckData = sortieDeckData;
		this.sortieTeam.Init(true);
	}

	public void TouchNext()
	{
		// The team currently at the centre of the view becomes the sortie team for the second
		// dialog.
		ModalStageSelectSecond.Open(this.chapter_id, this.stage_id, this.sortieTeam.centerDeck.team_id, null);
	}

	public void TouchUnitList()
	{
		ModalStrategyUnitList.Open();
	}

	private long TicksToSecond(long _ticks)
	{
		return _ticks / TimeSpan.TicksPerSecond;
	}

	public override void GameRestart()
	{
		// The keys are copied to a list first because writing values while enumerating the
		// dictionary's Keys would break the enumeration; every use flag is reset to false.
		List<int> list = new List<int>(GlobalData.Get().use_item_flag.Keys);
		foreach (int current in list)
		{
			GlobalData.Get().use_item_flag[current] = false;
		}
	}
}
