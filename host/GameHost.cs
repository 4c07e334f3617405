// Plays Unity's part for the game: the scene table (scene name → root components), the small tables that stand in for the scene
// and prefab data that is not written, the server stand-in, the frames, touches and the printed screen. The tests start the game through this class too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStub;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class GameHost : IDisposable
{
	/// <summary>Scene name → the root objects of the scene, each named by its components ("A&amp;B": one object holding A and B); a scene whose class is not in the build is left out.</summary>
	public static readonly Dictionary<string, string[]> SceneTable = new Dictionary<string, string[]>
	{
		["Title"] = new[] { "TitleSceneManager" },
		["Gacha"] = new[] { "GachaSceneManager" },
		["DispatchResult"] = new[] { "DispatchResultSceneManager" },
		["DailyMiniGame"] = new[] { "DailyMiniGameSceneFsm" },
		["Library"] = new[] { "LibrarySceneManager&LibraryUnlockStateIcon&SiriesStory&LibraryConditionWindow" },
		["Room"] = new[] { "RoomSceneManager" },
		["LoginBonus"] = new[] { "LoginBonusScene" },
		["SpecialLoginBonus"] = new[] { "SpecialLoginBonusScene" },
		["Debug"] = new[] { "DebugScene" },
		["Debug_MiniGame"] = new[] { "Debug_MiniGame&Debug_MiniGameLoginDays&Debug_MiniGameFinishType&Debug_MiniGameBaseType", "Debug_MiniGameToggleMask" },
		["Shop"] = new[] { "OdenShopManager" },
	};

	/// <summary>The objects that the game keeps across scenes (DontDestroyOnLoad); they come with the Title entry.</summary>
	public static readonly string[] Persistent =
	{
		"GameStrings", "SoundManager", "SpriteManager", "APIConnector", "GameObjectManager", "AssetManager&AssetBundleLoad",
		"FadeManager", "SceneTransition", "GameCenterManager", "CalcStageCostPoint",
	};

	/// <summary>(class, serialized array field) → the number of elements the code reads.</summary>
	public static readonly Dictionary<(string, string), int> ArrayTable = new Dictionary<(string, string), int>
	{
		[("TitleSceneManager+TitleStartObject", "splashObjects")] = 2,
		[("DailyMiniGameSceneFsm", "list_trans_units_")] = 6,
		[("DailyMiniGameBonusEffectFsm", "list_trans_units_")] = 6,
		[("DailyMiniGameBonusEffectFsm", "list_unit_halo_effet_")] = 6,
		[("DailyMiniGameBonusEffectFsm", "list_login_number_")] = 2,
		[("DailyMiniGameGradeUpEffectManager", "list_gradeup_effcet_")] = 1,
		[("Debug_MiniGame", "list_toggle_units_")] = 6,
		[("Debug_MiniGame", "list_toggle_bg_")] = 3,
		[("DeckView", "sortieTeam")] = 2,
		[("ModalStageSelectBase", "list_image_enemmy_attack_type_")] = 1,
		[("ModalStageSelectSecond", "items")] = 7,
		[("ModalStageSelectSecond", "itemChecks")] = 7,
		[("ModalStageSelectSecond", "item_on")] = 7,
		[("ModalStageSelectSecond", "list_image_items_icon")] = 7,
		[("ModalStageSelectSecond", "list_image_items_num_bg")] = 7,
		[("DispatchResultSceneManager", "mUnitParents")] = 3,
		[("SeriesPanel", "compIcons")] = 6,
		[("ModalEveryPlay", "OnOffSprites")] = 2,
		[("ModalCharaFilter", "rareFilterButtons")] = 3,
		[("ModalCharaFilter", "charaGroupFilterButtons")] = 7,
		[("ModalCharaFilter", "attackTypeFilterButtons")] = 5,
		[("ModalCharaFilter", "sortButtons")] = 11,
	};

	/// <summary>(class, serialized field.member) → the values that the scene data gives that field or property of the field's object, or of each element of an array, in order (one value: every element).</summary>
	public static readonly Dictionary<(string, string), string> ValueTable = new Dictionary<(string, string), string>
	{
		[("ModalCharaFilter", "rareFilterButtons.rareValue")] = "ONE_TWO,THREE,FOUR",
		[("ModalCharaFilter", "charaGroupFilterButtons.filterType")] = "CHARA_GROUP",
		[("ModalCharaFilter", "charaGroupFilterButtons.charaGroupValue")] = "OTHER,OSO,KARA,CHORO,ICHI,JUSHI,TODO",
		[("ModalCharaFilter", "attackTypeFilterButtons.filterType")] = "ATTACK_TYPE",
		[("ModalCharaFilter", "attackTypeFilterButtons.attackTypeValue")] = "Normal,Flying,Antiair,Dual,DualFly",
		[("ModalCharaFilter", "sortButtons.sortId")] = "0,1,2,3,4,5,6,7,8,9,10",
		[("Debug_MiniGame", "slider_break_.maxValue")] = "5",
		[("Debug_MiniGame", "slider_finish_target_.maxValue")] = "6", [("Debug_MiniGame", "slider_finish_target_.minValue")] = "1",
		[("Debug_MiniGame", "slider_login_days_.maxValue")] = "7", [("Debug_MiniGame", "slider_login_days_.minValue")] = "1",
	};

	/// <summary>(class, field) → true: a project component field that is a live object of the scene; false: a GameObject field that is a prefab.</summary>
	public static readonly Dictionary<(string, string), bool> LiveTable = new Dictionary<(string, string), bool>
	{
		[("TitleSceneManager", "gaObj")] = false,
		[("TitleSceneManager", "waitingBordObj")] = false,
		[("DailyMiniGameSceneFsm", "tap_counter_")] = true,
		[("DailyMiniGameSceneFsm", "time_gauge_")] = true,
		[("DailyMiniGameSceneFsm", "bonus_time_gauge_")] = true,
		[("DailyMiniGameSceneFsm", "tap_event_handler_")] = true,
		[("DailyMiniGameSceneFsm", "tap_event_handler_inner_")] = true,
		[("DailyMiniGameSceneFsm", "tap_effect_")] = true,
		[("DailyMiniGameSceneFsm", "coin_effect_")] = true,
		[("DailyMiniGameSceneFsm", "effect_halo_")] = true,
		[("DailyMiniGameSceneFsm", "bonus_enter_panel_")] = true,
		[("DailyMiniGameSceneFsm", "unit_manager_")] = true,
		[("DailyMiniGameSceneFsm", "bonus_effect_fsm_")] = true,
		[("DailyMiniGameSceneFsm", "gradeup_manager_")] = true,
		[("TapCounter", "prefab_digit_")] = false,
		[("ModalPictureStoryTutorial", "scroll_")] = true,
		[("RoomSceneManager", "seriesView")] = true,
		[("RoomSceneManager", "mPocketMoney")] = true,
		[("RoomSceneManager", "mGiftRareOden")] = true,
		[("RoomFormationView", "mManager")] = true,
		[("GachaSceneManager", "uiList")] = true,
		[("GachaSceneManager", "statusWindow")] = true,
		[("GachaSceneManager", "statusWindowMultiGacha")] = true,
		[("GachaUIList", "scroll")] = true,
		[("GachaUIList", "evnetPointStatus")] = true,
		[("GachaUIList", "evnetPointStatusAfter")] = true,
		[("ModalPresentBox", "present_list_view_")] = true,
		[("ModalPresentBox", "history_list_view_")] = true,
		[("ModalPresentBox", "prefab_now_connectiong_")] = false,
		[("ModalPresentBox", "prefab_page_cell_")] = false,
		[("Rides.ScrollView", "trans_cache_root_")] = false,
		[("DispatchResultSceneManager", "mHome")] = true,
		[("DispatchResultSceneManager", "mSun")] = true,
		[("DispatchResultSceneManager", "mEndEffect")] = true,
		[("ModalDispatchStart", "mDispatchCellView")] = true,
		[("ModalDispatchContinue", "mDispatchCellView")] = true,
		[("ModalDispatchResult", "mDispatchCellView")] = true,
		[("LibrarySceneManager", "swipe")] = true,
		[("SeriesView", "seriesUnit")] = false,
		[("OdenShopManager", "mDekopin")] = true,
		[("OdenShopManager", "mOdenItemObject")] = false,
		[("ModalCharaFilter", "rareFilterButtons")] = true,
		[("ModalCharaFilter", "charaGroupFilterButtons")] = true,
		[("ModalCharaFilter", "attackTypeFilterButtons")] = true,
		[("ModalCharaFilter", "sortButtons")] = true,
		[("ModalCharaFilter", "allCheckButton")] = true,
	};

	/// <summary>(class, field) whose object the scene data keeps inactive until the code shows it.</summary>
	public static readonly (string, string)[] InactiveTable =
	{
		("ModalAgreement", "close"), ("RoomSceneManager", "mMovieButtonObj"), ("RoomSceneManager", "CopyRightImage"), ("ModalStageSelectSecond", "itemChecks"), ("DispatchResultSceneManager", "mEndEffect"),
		("GachaSceneManager", "gachaEndButton"), ("GachaSceneManager", "replayButton"), ("GachaSceneManager", "afterMultiPlayUI"), ("GachaStatus", "newIcon"), ("SpecialLoginBonusCell", "stamp"),
		("GachaSceneManager", "CopyRightImage"),
	};

	/// <summary>(class, prefab name) whose component the blank prefab holds from load, where the code looks through its children before it asks for the component.</summary>
	public static readonly (string, string)[] PrefabTable =
	{
		("CharaListCell", "CharaListCell"),
	};

	/// <summary>Plain objects that every scene holds: the canvas that modals and waiting boards open in, the panel of the maintenance notice.</summary>
	public static readonly string[] SceneObjects = { "ModalCanvas&UnityEngine.Canvas", "Panel" };

	/// <summary>(class, field) → the component class that the field's prefab or object holds, where the field names a base class or a GameObject ("Scene:field": in that scene alone).</summary>
	public static readonly Dictionary<(string, string), string> TypeTable = new Dictionary<(string, string), string>
	{
		[("PresentBoxListView", "prefab_cell_")] = "PresentCell",
		[("SeriesView", "Room:seriesUnit")] = "RoomUnit",
		[("RoomSceneManager", "seriesView")] = "RoomSeriesView",
	};

	/// <summary>(class, field) → the size (width, height) of the field's object, where the code lays out by it.</summary>
	public static readonly Dictionary<(string, string), (float, float)> SizeTable = new Dictionary<(string, string), (float, float)>
	{
		[("PresentBoxListView", "scroll_rect_")] = (640f, 1024f),
	};

	/// <summary>(class, path) → the component that the child at that path holds ("": a plain object), where the code finds children by name or by looking through them.</summary>
	public static readonly Dictionary<(string, string), string> ChildTable = new Dictionary<(string, string), string>
	{
		[("GachaSceneManager", "MultiGachaResult/cell0")] = "GachaUnitCell", [("GachaSceneManager", "MultiGachaResult/cell1")] = "GachaUnitCell", [("GachaSceneManager", "MultiGachaResult/cell2")] = "GachaUnitCell", [("GachaSceneManager", "MultiGachaResult/cell3")] = "GachaUnitCell", [("GachaSceneManager", "MultiGachaResult/cell4")] = "GachaUnitCell",
		[("LibraryUnlockStateIcon", "charaView/CastName")] = "UnityEngine.UI.Text", [("LibraryUnlockStateIcon", "charaView/VoiceButtonMenu/IconVoices/Icon1")] = "UnityEngine.UI.Image", [("LibraryUnlockStateIcon", "charaView/VoiceButtonMenu/IconVoices/Icon2")] = "UnityEngine.UI.Image", [("LibraryUnlockStateIcon", "charaView/VoiceButtonMenu/IconVoices/Icon3")] = "UnityEngine.UI.Image", [("LibraryUnlockStateIcon", "charaView/VoiceButtonMenu/IconVoices/Icon4")] = "UnityEngine.UI.Image", [("LibraryUnlockStateIcon", "charaView/VoiceButtonMenu/IconVoices/Icon5")] = "UnityEngine.UI.Image",
		[("LibraryUnlockStateIcon", "charaView/VoiceButtonMenu/IconVoices/Icon6")] = "UnityEngine.UI.Image", [("LibraryUnlockStateIcon", "charaView/VoiceButtonMenu/IconVoices/Icon7")] = "UnityEngine.UI.Image", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story01")] = "UnityEngine.UI.Button", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story02")] = "UnityEngine.UI.Button", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story03")] = "UnityEngine.UI.Button", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story04")] = "UnityEngine.UI.Button",
		[("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story05")] = "UnityEngine.UI.Button", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story06")] = "UnityEngine.UI.Button", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story07")] = "UnityEngine.UI.Button", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story08")] = "UnityEngine.UI.Button", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story09")] = "UnityEngine.UI.Button", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story10")] = "UnityEngine.UI.Button",
		[("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story11")] = "UnityEngine.UI.Button",
		[("ModalEveryPlay", "movieOnOff/switch")] = "",
		[("GachaSceneManager", "MultiGachaResult/cell5")] = "GachaUnitCell", [("GachaSceneManager", "MultiGachaResult/cell6")] = "GachaUnitCell", [("GachaSceneManager", "MultiGachaResult/cell7")] = "GachaUnitCell", [("GachaSceneManager", "MultiGachaResult/cell8")] = "GachaUnitCell", [("GachaSceneManager", "MultiGachaResult/cell9")] = "GachaUnitCell",
	};

	/// <summary>(class, button field) → the method that the scene data wires the button to (a dotted field path reaches into a serialized class; "Scene:field": in that scene alone; "": the object's own button).</summary>
	public static readonly Dictionary<(string, string), string> WiringTable = new Dictionary<(string, string), string>
	{
		[("TitleSceneManager", "titleStartObj.startObject")] = "TouchButtonStart",
		[("TitleSceneManager", "titleStartObj.optionObject")] = "TouchButtonOption",
		[("TitleSceneManager", "titleStartObj.modelchangeObject")] = "TouchModelChenge",
		[("ModalModelChengeSelect", "decideButton")] = "TouchDecide",
		[("RoomSceneManager", "mUIMother")] = "TouchMother",
		[("RoomSceneManager", "mMovieButtonObj")] = "ToucheButtonMovie",
		[("ModalResumeCharaChange", "backImageModeBtn")] = "TouchBackImageModeBtn",
		[("ModalResumeCharaChange", "buttonSave")] = "TouchSaveBtn",
		[("GachaSceneManager", "gachaEndButton")] = "TouchGachaEnd",
		[("GachaSceneManager", "replayButton")] = "TouchReplay",
		[("GachaSceneManager", "topButton")] = "TouchButtonTop",
		[("GachaSceneManager", "backButton")] = "TouchButtonBack",
		[("GachaSceneManager", "afterPlayUI/teamButton")] = "TouchButtonGoTeam",
		[("GachaSceneManager", "afterMultiPlayUI/resultButton")] = "TouchGoMultiGachaResult",
		[("GachaSceneManager", "afterPlayUI/facebookButton")] = "TouchFB",
		[("GachaSceneManager", "afterPlayUI/twitterButton")] = "TouchTW",
		[("GachaSceneManager", "afterPlayUI/lineButton")] = "TouchLine",
		[("GachaUI", "contentButton")] = "TouchContentButton",
		[("GachaUIList", "buttonArrowRight")] = "NextGacha",
		[("GachaUIList", "buttonArrowLeft")] = "PrevGacha",
		[("GachaUnitCell", "button")] = "OnTap_Button",
		[("ModalBase", "close")] = "Close",
		[("DailyMiniGameSceneFsm", "button_pause_")] = "OnClick_Pause",
		[("DailyMiniGameSceneFsm", "button_back_")] = "OnClick_Back",
		[("ModalDailyMiniGameResult", "button_ok")] = "OnClickOk",
		[("ModalDailyMiniGameResult", "button_skip_pannel_")] = "OnTapSkipPanel",
		[("ModalPictureStoryTutorial", "button_ok")] = "OnClickOk",
		[("ModalPictureStoryTutorial", "button_arrow_right")] = "OnClickArrowRight",
		[("Debug_MiniGame", "button_play_start")] = "OnClick_PlayStart",
		[("Debug_MiniGame", "text_series_name_")] = "OnClick_SelectSeries",
		[("Debug_MiniGame", "object_series_select_")] = "OnClick_CloseCell",
		[("Debug_MiniGameSeriesCell", "text_series_name_")] = "OnClick",
		[("Debug_MiniGameToggleMask", "toggle_normal_")] = "OnToggleChange",
		[("Debug_MiniGameSliderTextLinker", "slider_")] = "OnValueChanged",
		[("ModalDailyMiniGameResult", "image_bonus_list_")] = "OnClickDetails",
		[("DebugScene", "BackButton")] = "Back", [("DebugScene", "AllDataResetButton")] = "AllDataReset", [("DebugScene", "StageClearButton")] = "ChangeStageClearStatus", [("DebugScene", "NativeTestButton")] = "TouchNativeTest", [("DebugScene", "CoinGetButton")] = "TouchCoinGet", [("DebugScene", "StoreCoinGetButton")] = "TouchStoreCointGet", [("DebugScene", "OdenGetButton")] = "TouchOdenGet", [("DebugScene", "BundleCacheClearButton")] = "TouchBundleCacheClear",
		[("DebugScene", "MovieButton")] = "TouchMovie", [("DebugScene", "AllCharaGetButton")] = "TouchAllCharaGet", [("DebugScene", "VoiceReleaseButton")] = "TouchVoiceRelease", [("DebugScene", "PresentLimitGetButton")] = "TouchPresentLimitGet", [("DebugScene", "ItemMaxButton")] = "TouchItemMax", [("DebugScene", "EventPointGetButton")] = "TouchEventPointGet", [("DebugScene", "EnemyPlusButton")] = "EnemyPlus", [("DebugScene", "CharaGetButton")] = "TouchCharaGet",
		[("DebugScene", "MiniGameResetButton")] = "TouchMiniGameReset", [("DebugScene", "LocalPushButton")] = "TouchLocalPush", [("DebugScene", "StaminaLimitResetButton")] = "TouchStaminaLimitReset", [("DebugScene", "PocketMoneyResetButton")] = "TouchPocketMoneyReset", [("DebugScene", "RoomSlotResetButton")] = "TouchRoomSlotReset", [("DebugScene", "PocketMoneyLvResetButton")] = "TouchPocketMoneyLvReset", [("DebugScene", "PocketMoneyLvSelectButton")] = "TouchPocketMoneyLvSelect", [("DebugScene", "InfiniteSCPMinuteButton")] = "TouchInfiniteSCPTimeReset(0)",
		[("DebugScene", "InfiniteSCPHourButton")] = "TouchInfiniteSCPTimeReset(1)", [("DebugScene", "CoinEpDoubleMinuteButton")] = "TouchCoinEpDoubleTimeReset(0)", [("DebugScene", "CoinEpDoubleHourButton")] = "TouchCoinEpDoubleTimeReset(1)", [("DebugScene", "SortieCountResetButton")] = "TouchSortieCountReset", [("DebugScene", "LoginBonusResetButton")] = "TouchLoginBonusReset", [("DebugScene", "EventStoryNextButton")] = "TouchEventStoryNext", [("DebugScene", "EventStoryPrevButton")] = "TouchEventStoryPrev", [("DebugScene", "StoryLoadedButton")] = "TouchStoryLoaded",
		[("DebugScene", "StoryUnLoadedButton")] = "TouchStoryUnLoaded", [("DebugScene", "StoryUnloadedAllButton")] = "TouchStoryUnloadedAll", [("DebugScene", "OpenModalStoryButton")] = "TouchOpenModalStory", [("DebugScene", "StageIDNextButton")] = "TouchStageIDNext", [("DebugScene", "StageIDPrevButton")] = "TouchStageIDPrev", [("DebugScene", "ChapterIDNextButton")] = "TouchChapterIDNext", [("DebugScene", "ChapterIDPrevButton")] = "TouchChapterIDPrev", [("DebugScene", "EventIDNextButton")] = "TouchEventIDNext",
		[("DebugScene", "EventIDPrevButton")] = "TouchEventIDPrev", [("DebugScene", "EventStageResetButton")] = "TouchEventStageReset", [("DebugScene", "EventStageSetProgressButton")] = "TouchEventStageSetProgress", [("DebugScene", "ResumeButton")] = "TouchResumeButton", [("DebugScene", "MissionClearButton")] = "TouchMissionClear", [("DebugScene", "MissionClearAllButton")] = "TouchMissionClearAll", [("DebugScene", "MissionResetButton")] = "TouchMissionReset", [("DebugScene", "MissionResetAllButton")] = "TouchMissionResetAll",
		[("DebugScene", "EmblemGetButton")] = "EmblemGetByID", [("DebugScene", "EmblemGetAllButton")] = "EmblemGetAll", [("DebugScene", "DispatchSetTimeButton")] = "DispatchSetTime", [("DebugScene", "DispatchCompButton")] = "DispatchComp", [("DebugScene", "DispatchCompAllButton")] = "DispatchCompAll", [("DebugScene", "DispatchListUpdateButton")] = "DispatchListUpdate", [("DebugScene", "DispatchListUpdateAllButton")] = "DispatchListUpdateAll", [("DebugScene", "DispatchListSetButton")] = "DispatchListSet",
		[("DebugScene", "DispatchListResetButton")] = "DispatchListReset", [("DebugScene", "DispatchStagingTypeButton")] = "SetDispatchStagingType", [("DebugScene", "DispatchStagingNoButton")] = "SetDispatchStagingNo",
		[("ModalTitleOption", "helpButton")] = "TouchHelpButton",
		[("ModalTitleOption", "reloadCacheButton")] = "TouchReloadCache",
		[("ModalOtherInfo", "pineInfoButton")] = "TouchPineInfo",
		[("ModalOtherInfo", "reloadDataButton")] = "TouchReloadData",
		[("ModalEveryPlay", "movieOnOff")] = "TouchOnOff",
		[("ModalEveryPlay", "communityButton")] = "TouchCommunity",
		[("ModalPresentBox", "button_page_left_")] = "OnClickLeftPage",
		[("ModalPresentBox", "button_page_right_")] = "OnClickRightPage",
		[("ModalPresentBox", "button_receive_all_")] = "OnClickReceiveAtOnce",
		[("ModalPresentBox", "image_history_btn")] = "OnClickShowHistory",
		[("ModalPresentBox", "button_present_box")] = "OnClickShowPresentBox",
		[("PresentCell", "object_receive_button_")] = "OnClickButton",
		[("PresentPageCell", "text_number_")] = "OnClickButton",
		[("ModalStageSelectFirst", "image_decision_btn")] = "TouchNext",
		[("ModalStageSelectFirst", "image_favorite_unit_btn")] = "TouchUnitList",
		[("ModalStageSelectSecond", "startButton")] = "TouchGameStart",
		[("ModalStageSelectSecond", "items0")] = "TouchItemButton(0)", [("ModalStageSelectSecond", "items1")] = "TouchItemButton(1)", [("ModalStageSelectSecond", "items2")] = "TouchItemButton(2)", [("ModalStageSelectSecond", "items3")] = "TouchItemButton(3)", [("ModalStageSelectSecond", "items4")] = "TouchItemButton(4)", [("ModalStageSelectSecond", "items5")] = "TouchItemButton(5)", [("ModalStageSelectSecond", "items6")] = "TouchItemButton(6)",
		[("EventImage", "evnetImage")] = "TouchEventButton",
		[("SortieTeam", "EditTeamButton")] = "TouchTeamEdit",
		[("SortieTeam", "buttonLeft")] = "TouchPrevDeck",
		[("SortieTeam", "buttonRight")] = "TouchNextDeck",
		[("LoseTips", "button")] = "TouchWindow",
		[("LoseTips", "gachaButton")] = "TouchGachaBtn",
		[("LoginBonusScene", "listView")] = "TouchView",
		[("SpecialLoginBonusScene", "listView")] = "TouchView",
		[("ModalBonusGet", "tapClose")] = "TapClose",
		[("ModalDispatchStart", "addButton")] = "AddIndication",
		[("ModalDispatchStart", "subButton")] = "SubIndication",
		[("ModalDispatchStart", "mSlider")] = "ChangeSlider, OnPointerUpSlider",
		[("ModalDispatchStart", "startButton")] = "TouchDispatchStart",
		[("ModalDispatchContinue", "compButton")] = "TouchDispatchComp",
		[("ModalDispatchContinue", "giveupButton")] = "TouchDispatchGiveup",
		[("ModalDispatchResult", "okButton")] = "TouchOK",
		[("DispatchResultSceneManager", "skipButton")] = "TouchSkip",
		[("LibrarySceneManager", "listChangeButton")] = "TouchButtonSeriesList",
		[("LibrarySceneManager", "seriesCompButton")] = "TouchButtonSeriesCompMode",
		[("LibrarySceneManager", "ButtonBack")] = "TouchButtonBack",
		[("LibrarySceneManager", "charaList/ButtonBack")] = "TouchButtonBackToTop",
		[("LibrarySceneManager", "charaView/ButtonBack")] = "TouchButtonBackToCharaList",
		[("LibrarySceneManager", "charaImage")] = "TouchNextAnime",
		[("LibrarySceneManager", "charaView/VoiceButtonMenu/VoiceButtons/Voice1")] = "TouchVoiceButton(0)", [("LibrarySceneManager", "charaView/VoiceButtonMenu/VoiceButtons/Voice2")] = "TouchVoiceButton(1)", [("LibrarySceneManager", "charaView/VoiceButtonMenu/VoiceButtons/Voice3")] = "TouchVoiceButton(2)", [("LibrarySceneManager", "charaView/VoiceButtonMenu/VoiceButtons/Voice4")] = "TouchVoiceButton(3)", [("LibrarySceneManager", "charaView/VoiceButtonMenu/VoiceButtons/Voice5")] = "TouchVoiceButton(4)", [("LibrarySceneManager", "charaView/VoiceButtonMenu/VoiceButtons/Voice6")] = "TouchVoiceButton(5)", [("LibrarySceneManager", "charaView/VoiceButtonMenu/VoiceButtons/Voice7")] = "TouchVoiceButton(6)",
		[("LibraryUnlockStateIcon", "charaView/VoiceButtonMenu")] = "TouchVoiceMenuButton",
		[("SiriesStory", "StoryButtonMenu")] = "TouchStoryMenuButton",
		[("SeriesView", "whistleButton")] = "Whistle",
		[("SeriesView", "Library:ButtonBack")] = "TouchBack",
		[("SeriesPanel", "seriesImage")] = "TapSeriesPanel",
		[("ModalStory", "buttonOk")] = "OnOkButton",
		[("ModalStory", "mSkipButton")] = "TouchButtonSkip",
		[("ShopItemCell", "buyButton")] = "TouchBuy",
		[("OdenItemInfoView", "button")] = "TouchItem",
		[("Dekopin", "mButton")] = "TouchDekopin",
		[("ModalCharaDetail", "mBuyButton")] = "TouchBuy",
		[("ModalCharaDetail", "backListButton")] = "TouchBackList",
		[("OdenShopManager", "mNormalItemTab")] = "TouchChangeTab(0)",
		[("OdenShopManager", "mLimitedItemTab")] = "TouchChangeTab(1)",
		[("OdenShopManager", "mPagePrevButton")] = "TouchPrevPage",
		[("OdenShopManager", "mPageNextButton")] = "TouchNextPage",
		[("ModalIncentiveCampaign", "shopBtn")] = "TouchShopBtn",
		[("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story01")] = "TouchStoryButton(0)", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story02")] = "TouchStoryButton(1)", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story03")] = "TouchStoryButton(2)", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story04")] = "TouchStoryButton(3)",
		[("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story05")] = "TouchStoryButton(4)", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story06")] = "TouchStoryButton(5)", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story07")] = "TouchStoryButton(6)", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story08")] = "TouchStoryButton(7)",
		[("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story09")] = "TouchStoryButton(8)", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story10")] = "TouchStoryButton(9)", [("LibrarySceneManager", "StoryButtonMenu/StoryButtons/Story11")] = "TouchStoryButton(10)",
		[("LibrarySceneManager", "mConditionViewWindow")] = "TouchButtonConditionWindowClose",
		[("RoomSceneManager", "mUICamera")] = "TouchCamera",
		[("RoomSceneManager", "mUIParent/ButtonBack")] = "TouchBack",
		[("RoomSceneManager", "mUIParent/ButtonRoomTeam")] = "TouchRoomTeam",
		[("SeriesView", "ButtonBGImgChange")] = "TouchBGImgChange",
		[("SeriesView", "ButtonBGMChange")] = "TouchBGMChange",
		[("SeriesView", "ButtonAllAttack")] = "TouchAllAttack",
		[("SeriesView", "ButtonAllDamage")] = "TouchAllDamage",
		[("SeriesUnit", "eventTrigger")] = "OnTap",
		[("RoomFormationView", "leftArrowObj")] = "TouchPagingChange(-1)",
		[("RoomFormationView", "rightArrowObj")] = "TouchPagingChange(1)",
		[("RoomFormationView", "sortChangeBtn")] = "TouchSortChange",
		[("ModalResumeCharaChange", "sortChangeBtn")] = "TouchSortChange",
		[("ModalResumeCharaChange", "charaModeBtn")] = "TouchCharaModeBtn",
		[("ModalResumeCharaChange", "motionChangeButton")] = "TouchMotionChangeBtn",
		[("ModalResumeCharaChange", "leftArrowObj")] = "TouchPagingChangeBtn(-1)",
		[("ModalResumeCharaChange", "rightArrowObj")] = "TouchPagingChangeBtn(1)",
		[("ModalResumeCharaChange", "scalingBtn")] = "TouchScalingBtn",
		[("ModalResumeCharaChange", "buttonCancel")] = "TouchCancel",
		[("ModalCharaFilter", "image_ok_btn")] = "TouchFilter",
		[("BaseCharaFilterCheckButton", "")] = "OnClick",
	};

	/// <summary>(class, field) → the name of the field's object in the scene data ((class, "") names a scene's root object).</summary>
	public static readonly Dictionary<(string, string), string> NameTable = new Dictionary<(string, string), string>
	{
		[("FadeManager", "")] = "FadeCanvas",
		[("AssetManager", "")] = "abManager",
		[("FadeManager", "zoomImage")] = "ImageZoom",
		[("LibrarySceneManager", "listChangeButton")] = "Header/listChangeButton",
		[("LibrarySceneManager", "mConditionViewWindow")] = "ImageConditionWindow",
		[("LibrarySceneManager", "charaListParent")] = "charaList/charaListParent",
		[("LibrarySceneManager", "charaGroupListParent")] = "charaGroupList/charaGroupListParent",
		[("LibrarySceneManager", "seriesListParent")] = "seriesList/seriesListParent",
		[("GachaUIList", "uiParent")] = "scroll/Content",
		[("Debug_MiniGame", "trans_contents_root_")] = "object_series_select_/trans_contents_root_",
		[("Debug_MiniGameLoginDays", "slider_")] = "slider_login_days_", [("Debug_MiniGameLoginDays", "text_")] = "slider_login_days_/text_",
		[("Debug_MiniGameFinishType", "slider_")] = "slider_finish_target_", [("Debug_MiniGameFinishType", "text_")] = "slider_finish_target_/text_",
		[("Debug_MiniGameBaseType", "slider_")] = "slider_break_", [("Debug_MiniGameBaseType", "text_")] = "slider_break_/text_",
	};

	public static readonly Assembly Game = Assembly.Load("Game");
	public static string ProjectRoot { get; } = FindRoot();
	public GameServer Server { get; private set; }

	static string FindRoot()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) return dir.FullName;
		return Directory.GetCurrentDirectory();
	}

	static Type GameType(string name) => Game.GetType(name);
	static Type[] Types(string names) => names.Split('&').Select(GameType).ToArray();
	static Type AnyType(string name) => GameType(name) ?? typeof(Engine).Assembly.GetType(name);

	/// <summary>Starts the server stand-in (unless GAME_SERVER_URL is set), fills the engine's tables and loads the scene.</summary>
	public void Start(string scene)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
		{
			Server = new GameServer(Path.Combine(ProjectRoot, "stubs", "Server", "data"));
			Server.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
		}
		Engine.Reset();
		Engine.Scenes.Clear();
		foreach (var entry in SceneTable)
		{
			var roots = entry.Value.Select(Types).ToArray();
			if (roots.All(t => t.All(x => x != null))) Engine.Scenes[entry.Key] = roots;
		}
		Engine.PersistentRoots = Persistent.Select(Types).Where(t => t.All(x => x != null)).ToArray();
		Load(ArrayTable, Engine.ArrayLengths, n => n);
		Load(NameTable, Engine.ObjectNames, n => n);
		Load(WiringTable, Engine.Wiring, m => m);
		Load(LiveTable, Engine.LiveFields, live => live);
		Load(InactiveTable.ToDictionary(e => e, e => true), Engine.StartInactive, hidden => hidden);
		Load(PrefabTable.ToDictionary(e => e, e => true), Engine.PrefabComponents, held => held);
		Load(ValueTable, Engine.FieldValues, values => values.Split(','));
		Load(SizeTable, Engine.Sizes, size => new Vector2(size.Item1, size.Item2));
		Load(ChildTable, Engine.Children, name => name == "" ? null : AnyType(name));
		Load(TypeTable, Engine.FieldTypes, GameType);
		Engine.SceneObjects = SceneObjects.Select(o => o.Split('&')).Select(o => (o[0], o.Skip(1).Select(AnyType).ToArray())).ToArray();
		Engine.ResourceFolders.Clear();
		foreach (var top in new[] { "001_Script", "002_Assets" })
			Engine.ResourceFolders.AddRange(Directory.GetDirectories(Path.Combine(ProjectRoot, top), "Resources", SearchOption.AllDirectories));
		UnityEngine.Random.InitState(1);
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
	}

	public void Wait(float seconds) => Engine.Run(seconds);

	/// <summary>A table by class name, as the engine's table by class (an entry whose class is not in the build is left out).</summary>
	static void Load<V, W>(Dictionary<(string, string), V> from, Dictionary<(System.Type, string), W> to, Func<V, W> convert)
	{
		to.Clear();
		foreach (var entry in from)
			if (GameType(entry.Key.Item1) is System.Type t) to[(t, entry.Key.Item2)] = convert(entry.Value);
	}

	/// <summary>The active object at a path such as "TitleSceneManager/startButton" ("PATH#n": the n-th of several at that path, as show prints it).</summary>
	public static GameObject Find(string path)
	{
		int hash = path.LastIndexOf('#'), n = 1;
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash);
		return Engine.AllObjects().Where(g => g.activeInHierarchy && PathOf(g) == path).Skip(Math.Max(n, 1) - 1).FirstOrDefault();
	}

	public static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

	/// <summary>Presses the object at the path as a touch would: down, up and click on its handlers.</summary>
	public static bool Tap(string path)
	{
		var go = Find(path);
		if (go == null) return false;
		Input.Touch();
		var data = new PointerEventData(null);
		foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
		foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
		foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
		return true;
	}

	/// <summary>Sets an input field's text, or a slider's value as a drag that ends there.</summary>
	public static bool Type(string path, string text)
	{
		var go = Find(path);
		var field = go?.GetComponents<InputField>().FirstOrDefault();
		var slider = go?.GetComponents<Slider>().FirstOrDefault();
		if (field != null) field.text = text;
		else if (slider == null) return false;
		else
		{
			slider.value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
			foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData(null));
		}
		return true;
	}

	/// <summary>Calls a public static method of the game (a modal's Open, a scene's entry) with the arguments parsed to its parameter types.</summary>
	public static object Call(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		var type = GameType(target.Substring(0, dot)) ?? throw new ArgumentException("no class " + target.Substring(0, dot));
		var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
			.Where(m => m.Name == target.Substring(dot + 1))
			.FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
			?? throw new ArgumentException("no method " + target + " taking " + args.Length + " arguments");
		if (method.IsGenericMethodDefinition) method = method.MakeGenericMethod(type);
		var ps = method.GetParameters();
		var values = ps.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		return method.Invoke(null, values);
	}

	static object Parse(string text, System.Type type)
	{
		if (text == "null") return null;
		if (type.IsEnum) return Enum.Parse(type, text);
		return Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Prints each active object's path with its text, sprite and whether its button can be pressed.</summary>
	public void Show(TextWriter output)
	{
		output.WriteLine("--- scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " at " + Time.time.ToString("0.00") + " s");
		var seen = new Dictionary<string, int>();
		foreach (var g in Engine.AllObjects().Where(g => g.activeInHierarchy))
		{
			var line = PathOf(g);
			seen[line] = seen.TryGetValue(line, out var n) ? n + 1 : 1;
			if (seen[line] > 1) line += "#" + seen[line];
			var text = g.GetComponents<Text>().FirstOrDefault();
			if (text != null && !string.IsNullOrEmpty(text.text)) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
			var image = g.GetComponents<Image>().FirstOrDefault();
			if (image != null && image.sprite != null) line += " [" + image.sprite.name + "]";
			var button = g.GetComponents<Button>().FirstOrDefault();
			if (button != null) line += button.IsInteractable() && button.enabled ? " (button)" : " (button, off)";
			var toggle = g.GetComponents<Toggle>().FirstOrDefault();
			if (toggle != null) line += toggle.isOn ? " (toggle on)" : " (toggle off)";
			output.WriteLine(line);
		}
	}

	/// <summary>Runs one command line; false when the run ends.</summary>
	public bool Command(string line, TextWriter output)
	{
		var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return true;
		try
		{
			switch (parts[0])
			{
				case "wait": Wait(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); break;
				case "tap": if (!Tap(parts[1])) output.WriteLine("no active object " + parts[1]); Engine.Step(); break;
				case "type": if (!Type(parts[1], string.Join(" ", parts.Skip(2)))) output.WriteLine("no input field or slider " + parts[1]); Engine.Step(); break;
				case "call": Call(parts[1], parts.Skip(2).ToArray()); Engine.Step(); break;
				case "scene": UnityEngine.SceneManagement.SceneManager.LoadScene(parts[1]); Engine.Step(); break;
				case "show": Show(output); break;
				case "quit": return false;
				default: output.WriteLine("unknown command " + parts[0]); break;
			}
		}
		catch (Exception e)
		{
			output.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message);
		}
		return !Application.quitRequested;
	}

	public void Dispose()
	{
		if (Server == null) return;
		Server.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}
}
