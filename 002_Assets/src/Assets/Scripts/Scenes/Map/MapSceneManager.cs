using UnityEngine;

// マップ画面 (このコードには無い) のうち、ほかの画面から呼ばれる分
public class MapSceneManager : MonoBehaviour
{
	// バッジ(お知らせの数)の更新を頼まれたか. マップの更新で見る
	public bool isRequestUpdateBadgeData;

	public void RequestUpdateBadgeData()
	{
		this.isRequestUpdateBadgeData = true;
	}
}
