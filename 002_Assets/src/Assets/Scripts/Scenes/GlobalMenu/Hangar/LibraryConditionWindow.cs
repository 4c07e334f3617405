/*
 * Builds the localized unlock-condition text for one of a voice entry's achievements. GetText
 * delegates to SetText. SetText looks up the achievement record and switches on its condition type
 * to pick a GameStrings template key and an optional name prefix, such as a gacha label, unit
 * name, event point name, item name or fixed character name. It returns the prefix followed by the
 * template formatted with the amount. A condition type with no matching case returns its raw
 * numeric code instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class LibraryConditionWindow : MonoBehaviour
{
	private string mConditionText;

	/// <summary>
	/// 開放条件のテキストを取得
	/// </summary>
	public string GetText(BattleVoices.Data iVoice, int iType)
	{
		// Returns exactly what SetText returns; the empty start only serves the concatenation.
		string text = string.Empty;

		text += SetText(iVoice, iType);

		return text;
	}

	/// <summary>
	/// 開放条件のテキストを設定
	/// </summary>
	public string SetText(BattleVoices.Data iVoice, int iType)
	{
		// Despite its name, SetText stores nothing and only returns the built string. iType
		// indexes the voice's Achivement_Id array, so it must be a valid index into it.
		AchievementData.Data achieveData = AchievementData.Get(iVoice.Achivement_Id[iType]);

		// These two lookups fetch the same record as achieveData. The main-stage case later
		// overwrites amount.
		int cond_type = AchievementData.Get(iVoice.Achivement_Id[iType]).ConditionType;
		int amount = AchievementData.Get(iVoice.Achivement_Id[iType]).Amount;

		// user_data_name stays empty for cases that set no prefix, so the result is then just the
		// formatted template.
		string cond_text = "ACHIEVEMENT_CONDITION_NONE";
		string user_data_name = string.Empty;

		// The stored int is cast to ConditionType, and a value without a case falls to default.
		switch ((ConditionType)cond_type)
		{
			/** ガチャを回した */
			case ConditionType.PLAY_NORMAL_GACHA:
				// Gacha cases use the label of the gacha identified by the achievement's Kind and
				// GachaId as the prefix.
				GachaData.Data gachaData_n = GachaData.Get(achieveData.Kind, achieveData.GachaId);
				user_data_name = gachaData_n.label;
				cond_text = "ACHIEVEMENT_CONDITION_PLAY_NORMAL_GACHA";
				break;

			case ConditionType.PLAY_RARE_GACHA:
				GachaData.Data gachaData_r = GachaData.Get(achieveData.Kind, achieveData.GachaId);
				user_data_name = gachaData_r.label;
				cond_text = "ACHIEVEMENT_CONDITION_PLAY_RARE_GACHA";
				break;

			case ConditionType.PLAY_EVENT_GACHA:
				user_data_name = GachaData.Get(achieveData.Kind, achieveData.GachaId).label;
				cond_text = "ACHIEVEMENT_CONDITION_PLAY_EVENT_GACHA";
				break;

			/** パラメータ強化 */
			case ConditionType.LEVEL_UP_BASE_ENDURANCE:
				// Parameter level-up cases add no prefix; only the amount appears, through the
				// template.
				cond_text = "ACHIEVEMENT_CONDITION_LEVEL_UP_BASE_ENDURANCE";
				break;

			case ConditionType.LEVEL_UP_BASE_COOL_DOWN:
				cond_text = "ACHIEVEMENT_CONDITION_LEVEL_UP_BASE_COOL_DOWN";
				break;

			case ConditionType.LEVEL_UP_BASE_AP_SPEED:
				cond_text = "ACHIEVEMENT_CONDITION_LEVEL_UP_BASE_AP_SPEED";
				break;

			case ConditionType.LEVEL_UP_BASE_AP_LIMIT:
				cond_text = "ACHIEVEMENT_CONDITION_LEVEL_UP_BASE_AP_LIMIT";
				break;

			case ConditionType.LEVEL_UP_BOM_POWER:
				cond_text = "ACHIEVEMENT_CONDITION_LEVEL_UP_BOM_POWER";
				break;

			case ConditionType.LEVEL_UP_BOM_RANGE:
				cond_text = "ACHIEVEMENT_CONDITION_LEVEL_UP_BOM_RANGE";
				break;

			case ConditionType.LEVEL_UP_BOM_COOLDOWN:
				cond_text = "ACHIEVEMENT_CONDITION_LEVEL_UP_BOM_COOLDOWN";
				break;

			/** その他条件 */
			case ConditionType.NONE:
				cond_text = "ACHIEVEMENT_CONDITION_NONE";
				break;

			case ConditionType.LOCK:
				cond_text = "ACHIEVEMENT_CONDITION_LOCK";
				break;

			case ConditionType.LEVEL_UP_UNIT:
			{
				// When Kind and UnitId are both zero, the achievement uses the voice's own unit.
				// Otherwise the stored ids are one-based, so UnitId 3 and Kind 2 call
				// GetUnitData(2, 1).
				if (achieveData.Kind == 0 && achieveData.UnitId == 0)
				{
					user_data_name = GlobalData.Get().GetUnitData(iVoice.UnitId, iVoice.Kind).name;
				}
				else
				{
					user_data_name = GlobalData.Get().GetUnitData(((achieveData.UnitId - 1)), (achieveData.Kind - 1)).name;
				}
				
				cond_text = "ACHIEVEMENT_CONDITION_LEVEL_UP_UNIT";
			}
				break;

			case ConditionType.OVER_LIMIT_UNIT:
			{
				// Chooses the unit the same way as the level-up case above.
				if (achieveData.Kind == 0 && achieveData.UnitId == 0)
				{
					user_data_name = GlobalData.Get().GetUnitData(iVoice.UnitId, iVoice.Kind).name;
				}
				else
				{
					user_data_name = GlobalData.Get().GetUnitData(((achieveData.UnitId - 1)), (achieveData.Kind - 1)).name;
				}
				   
				cond_text = "ACHIEVEMENT_CONDITION_OVER_LIMIT_UNIT";
			}
				break;

			case ConditionType.GET_EVENT_POINT:
				user_data_name = EventData.Get(achieveData.EventId).pointName;
				// Only a null point name falls back to the shared TEXT_EVENT_POINT string; an
				// empty name is used as it is.
				if (user_data_name == null)
				{
					user_data_name = GameStrings.GetInstance().GetString("TEXT_EVENT_POINT");
				}
				cond_text = "ACHIEVEMENT_CONDITION_GET_EVENT_POINT";
				break;

			case ConditionType.CLEAR_MAIN_STAGE:
				// For stage clears, the template's placeholder receives the stage id instead of
				// the achievement Amount.
				amount = achieveData.StageId;
				cond_text = "ACHIEVEMENT_CONDITION_CLEAR_MAIN_STAGE";
				break;

			case ConditionType.USE_ITEM:
				// ItemId is one-based here, so ItemId 1 reads item name 0.
				user_data_name += ItemData.GetName((achieveData.ItemId - 1));
				cond_text = "ACHIEVEMENT_CONDITION_USE_ITEM";
				break;

			case ConditionType.TOTAL_GET_COIN:
				cond_text = "ACHIEVEMENT_CONDITION_TOTAL_GET_COIN";
				break;

			case ConditionType.TOTAL_GET_ODEN:
				cond_text = "ACHIEVEMENT_CONDITION_TOTAL_GET_ODEN";
				break;

			case ConditionType.TOTAL_CLEAR_STAGE:
				cond_text = "ACHIEVEMENT_CONDITION_TOTAL_CLEAR_STAGE";
				break;

			case ConditionType.GET_OSOMATSU_KIND:
				// The character-kind cases differ only in which CHARACTER_NAME_nn string becomes
				// the prefix; all of them share one template key.
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_01");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_KARAMATSU_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_02");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_CHOROMATSU_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_03");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_ICHIMATSU_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_04");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_JUSHIMATSU_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_05");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_TODOMATSU_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_06");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_MATSUZOU_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_07");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_MATSUYO_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_08");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_SHONOSUKE_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_09");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_CHIBITA_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_10");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_ESPER_NYANKO_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_11");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_DEKAPAN_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_12");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_HATABOU_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_13");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_DAYON_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_14");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_TOTOKO_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_15");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			case ConditionType.GET_IYAMI_KIND:
				user_data_name = GameStrings.GetInstance().GetString("CHARACTER_NAME_16");
				cond_text = "ACHIEVEMENT_CONDITION_GET_ALLY_UNIT_KIND";
				break;

			default:
				// Unknown condition codes skip localization entirely, so a code of 99 returns the
				// text "99" with no name.
				return cond_type.ToString();
		}

		// The template's {0} receives amount, so prefix "A", template "x{0}" and amount 5 give
		// "Ax5". A key missing from GameStrings yields an empty template, leaving only the prefix.
		return user_data_name + string.Format(GameStrings.GetInstance().GetString(cond_text), amount);
	}
}
