using UnityEngine;

// おでん屋さんのキャラ以外の商品の詳細. 中身はキャラの詳細と同じ
public class ModalItemDetail : ModalCharaDetail {

	public static void Open2( OdenItemInfo info, GameObject other = null ){
		var mo = ModalBase.OpenOnce<ModalItemDetail>( "ModalItemDetail", other );
		if( mo != null ){
			mo.SetInfoView( info );
		}
	}

	public static bool IsOpened(){
		return ModalBase.IsOpened( "ModalItemDetail" );
	}
}
