/*
 * Fills one series panel in the library. SetData loads a series' units and sets one completion
 * icon for each of groups 1 to 6. The icon is lit if that unit is unlocked, and the panel counts
 * as complete only if every checked unit is unlocked. It then picks the panel art and a complete
 * or incomplete frame. A tap passes the stored series id to the tapSeriesPanel callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SeriesPanel : MonoBehaviour {
	public Image[] compIcons;
	public Image seriesImage;
	public Image seriesFrame;

	public Action<int> tapSeriesPanel;

	int seriesID;
	bool complete = true;
	public bool IsComplete { get { return complete; } }

	public bool SetData( int seriesID ) {
		this.seriesID = seriesID;
		complete = true;
		SeriesData.Data seriesData = SeriesData.GetData( seriesID );
		if( seriesData.Equals( null )|| seriesData.seriesUnits.Equals( string.Empty ) ) {
			return false;
		}
		SeriesData.UnitData[] unitData = seriesData.GetUnitsArray();
		// If the first unit is hidden, the panel destroys itself, and the caller sees false just
		// as for missing data.
		if( UnitBaseData.Get( unitData[0].kind, unitData[0].unit_id ).show_flg == 0 ) {
			Destroy( gameObject );
			return false;
		}

		for( int i = 0; i < compIcons.Length; ++i ) {
			UnitData data = GlobalData.Get().GetUnitData( unitData[i].unit_id, unitData[i].kind );

			// Only groups 1 to 6 have icon slots, and group_id - 1 picks the slot.
			if( data.group_id > 6 )
				continue;
			if( GlobalData.Get().UnitOpenFlag( unitData[i].unit_id, unitData[i].kind ) ) {
				compIcons[ data.group_id -1 ].sprite = SpriteManager.GetSprite( SpriteManager.Atlas.Librlary, "series_pine_" + data.group_id.ToString( "D2" ) );
			} else {
				compIcons[ data.group_id - 1 ].sprite = SpriteManager.GetSprite( SpriteManager.Atlas.Librlary, "series_pine_00" );
				complete = false;
			}
		}
		// Series 0 loads "series_panel_001" from sheet "series/series_panel_1". Series 50 loads
		// "series_panel_051" from sheet 2, because each sheet holds 50 panels.
		seriesImage.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.None, "series_panel_" + ( seriesID +1).ToString( "D3" ), "series/series_panel_" + ( seriesID / 50 + 1 ) );
		if( complete ) {
			seriesFrame.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.Librlary, "series_flame_comp" );
			// The complete frame is raised by 6 units.
			seriesFrame.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0, 6 );
		} else {
			seriesFrame.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.Librlary, "series_flame_incomp" );
		}
		seriesFrame.SetNativeSize();

		return true;
	}

	public void TapSeriesPanel() {
		if( tapSeriesPanel != null ) {
			tapSeriesPanel( seriesID );
		}
	}
}
