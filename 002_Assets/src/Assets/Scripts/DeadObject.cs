/*
 * Plays a defeat effect. createObject passes the unit's side, which Start uses to choose one of
 * two sprites. Each unpaused frame, the effect drifts up 2 units while swaying sideways on a
 * shrinking sine, fades from frame 50, and destroys itself at frame 100. Timing counts frames, not
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeadObject : MonoBehaviour {
	private int animeCounter;

	private Image animeSprite;

	private int affiliat;

	private Vector2 pos;
	private Vector2 dis;
	
	// Use this for initialization
	void Start () {
		animeSprite = GetComponent<Image> ();
		animeCounter = 0;
		if(affiliat == UnitBase.AFFILIAT_ENEMY){
			animeSprite.sprite = SpriteManager.GetSprite
				(SpriteManager.Atlas.BattleEffect2, "dead_02");
		}else{
			animeSprite.sprite = SpriteManager.GetSprite
				(SpriteManager.Atlas.BattleEffect2, "dead_01");
		}

		pos = GetComponent<RectTransform> ().anchoredPosition;
		dis = Vector2.zero;
	}
	
	// Update is called once per frame
	void Update () {
		if (GlobalData.Get ().BattlePause)
			return;

		//アニメーション
		if (animeSprite != null) {
			if(100 <= animeCounter){
				Destroy (gameObject);
			}else if(50 <= animeCounter){
				// The sway amplitude is 30 - 0.3 × frame: 15 at frame 50 and 0.3 at frame 99.
				// Alpha drops 0.01 per frame, from 1 at frame 50 to 0.51 at frame 99, just before
				// destruction.
				dis.x = Mathf.Sin(0.15f * animeCounter) * (30 - animeCounter * 0.3f);
				dis.y += 2;
				GetComponent<RectTransform> ().anchoredPosition = pos + dis;
				animeSprite.color = new Color(1, 1, 1, 1 - (animeCounter - 50f) * 0.01f);

				animeCounter++;
			}else{
				dis.x = Mathf.Sin(0.15f * animeCounter) * (30 - animeCounter * 0.3f);
				dis.y += 2;
				GetComponent<RectTransform> ().anchoredPosition = pos + dis;

				animeCounter++;
			}
		}
	}
	

	/// <summary>
	/// 撃破エフェクトを生成するメソッド
	/// </summary>
	/// <param name="_v">生成する座標</param>
	/// <param name="_parent">親となるオブジェクトのTransform</param>
	public static DeadObject createObject(Vector2 _v,Transform _parent, int affiliat){
		//プレハブの参照
		GameObject obj = AssetManager.instance.GetAssetFromBundle<GameObject>("Prefabs/Battle/DeadObject");
		GameObject g = (GameObject)Instantiate (obj);
		//座標と親の設定
		g.transform.SetParent		(_parent);
		g.transform.localPosition	= Vector3.zero;
		g.transform.localScale		= Vector3.one * 0.8f;
		g.GetComponent<RectTransform>().anchoredPosition = _v;

		DeadObject script = g.GetComponent<DeadObject> ();
		script.affiliat = affiliat;
		return script;
	}

}
