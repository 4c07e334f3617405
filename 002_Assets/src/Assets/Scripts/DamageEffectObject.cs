/*
 * Shows a short hit effect. createObject instantiates the prefab under a parent and sets the kind
 * and auto-destroy mode before Start runs. Update then swaps sprite frames on each tick of
 * animeTime and, after the last frame, destroys or deactivates the object. A knock-back slides it
 * horizontally toward a target, and while it lasts AddEffectPosition is ignored. getInterruptData
 * and setInterruptData save and restore transform, frame, mode and timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageEffectObject : MonoBehaviour {
	/// <summary>
	/// Base has no case of its own in GetEffectSprite and falls to the default branch, like any
	/// unknown kind.
	/// </summary>
	public enum EffectType { Normal, Boss, Base, DamageUp, DamageDown }

	/// <summary>
	/// These are frame counts per kind. The frame name is animeCounter % count + 1, so counter 3
	/// with count 2 gives "effect_02".
	/// </summary>
	public int effect_normal_count = 2;
	public int effect_boss_count = 2;
	public int effect_base_count = 2;

	private int					animeCounter;
	private WaitGameTimeObject	animeTime = new WaitGameTimeObject ();
	[SerializeField]
	private Image				animeSprite;
	private int					kind;
	/// <summary>
	/// A nonzero value destroys the object when the animation ends, while zero only deactivates it.
	/// deadFlag becomes 1 at that point.
	/// </summary>
	private int					autoDead = 0;
	private int					deadFlag = 0;	// このフラグが立っていればアニメは終了している。

	private float knock_back_target_x_;
	private bool is_knock_back_;

	public Vector2 GetEffectSize(){
		return animeSprite.rectTransform.sizeDelta;
	}

	public void SetKnockBackVector(Vector2 vec) {
		// The target is computed from the current x, so a later call replaces the target rather
		// than adding to it.
		knock_back_target_x_ = animeSprite.rectTransform.anchoredPosition.x
			+ vec.x;
		is_knock_back_ = true;
	}

	public void AddEffectPosition(Vector2 vec) {
		if (is_knock_back_) {
			return;
		}

		Vector2 pos = animeSprite.rectTransform.anchoredPosition;
		pos += vec;
		animeSprite.rectTransform.anchoredPosition = pos;
	}

	// Use this for initialization
	void Start () {
		animeSprite				= GetComponent<Image> ();
		animeCounter			= 0;
		animeTime.startTime		(0.1f);
		animeSprite.sprite		= GetEffectSprite();
		animeSprite.SetNativeSize ();
	}

	// Update is called once per frame
	void Update () {
		if (GlobalData.Get ().BattlePause)
			return;

		//アニメーション
		if (animeTime != null && animeTime.checkWaitTime()) {
			if (animeSprite != null) {
				// Start and the first tick both show counter 0, later ticks show counters 1 to 3,
				// and the tick that finds the counter at 4 ends the effect.
				if(4 <= animeCounter){
					deadFlag = 1;
					if(autoDead!=0)
						Destroy (gameObject);			// end
					else
						gameObject.SetActive(false);	// end
				}else{
					animeSprite.sprite =  GetEffectSprite();
					animeSprite.SetNativeSize ();
					animeCounter++;
				}
			}
			animeTime.reset	();
		}

		// ノックバック
		if (is_knock_back_) {
			Vector2 pos = animeSprite.rectTransform.anchoredPosition;
			// The step is 0.1 divided by game_speed per frame, not scaled by frame time. At
			// game_speed 1, each frame covers a tenth of the remaining gap, and the slide stops
			// within 1 unit of the target.
			pos.x = Mathf.Lerp(pos.x, knock_back_target_x_, 0.1f / GlobalData.Get ().game_speed);
			animeSprite.rectTransform.anchoredPosition = pos;

			if (Mathf.Abs(pos.x - knock_back_target_x_) < 1.0f) {
				is_knock_back_ = false;
			}
		}
	}

	private Sprite GetEffectSprite(){
		switch(kind){
		case (int)EffectType.Normal:
			return SpriteManager.GetSprite(
				  SpriteManager.Atlas.Battle
				, "effect_" + (animeCounter % effect_normal_count + 1).ToString ("D2"));

		case (int)EffectType.Boss:
			return SpriteManager.GetSprite(
				  SpriteManager.Atlas.Battle
				, "effect_" + (animeCounter % effect_boss_count + 1).ToString ("D2"));

		// DamageUp takes its frame count from effect_boss_count.
		case (int)EffectType.DamageUp:
			return SpriteManager.GetSprite(
				SpriteManager.Atlas.Battle
				, "BokoEffectGood_" + (animeCounter % effect_boss_count + 1).ToString ("D2"));

		default:
			return SpriteManager.GetSprite(
				  SpriteManager.Atlas.BattleEffect2
				, "effect_" + (animeCounter % this.effect_base_count + 1).ToString ("D2"));
		}
	}


	/// <summary>ダメージエフェクトを生成するメソッド
	/// </summary>
	public static DamageEffectObject createObject(Vector2 _v2,Transform _parent,int _kind,int _autoDead=1){
		//プレハブの参照
		GameObject obj = AssetManager.instance.GetAssetFromBundle<GameObject>("Prefabs/Battle/DamageEffectObject");
		GameObject g = (GameObject)Instantiate (obj);

		//座標と親の設定
		g.transform.SetParent		(_parent);
		g.transform.localPosition	= Vector3.zero;
		g.transform.localScale		= Vector3.one;
		g.GetComponent<RectTransform>().anchoredPosition = _v2;

		//必要な値の設定
		DamageEffectObject script= g.GetComponent<DamageEffectObject>();
		script.kind		= _kind;
		// These are set right after Instantiate and before Unity calls Start, so Start already
		// picks the first sprite for the right kind.
		script.autoDead	= _autoDead;

		return script;	//オブジェクトを返す
	}

	/// <summary>
	/// A nonzero flag on an effect that has already finished destroys it at once, and otherwise it
	/// is stored for the end of the animation. Zero is ignored, so this cannot switch auto-destroy
	/// off.
	/// </summary>
	public void setAutoDeat(int _autoDeadFlag){
		if (_autoDeadFlag != 0) {
			if (deadFlag != 0) {
				Destroy (gameObject);
			} else {
				autoDead = _autoDeadFlag;
			}
		}
	}

	/// <summary>リザルト用
	/// </summary>
	public JSONObject getInterruptData()
	{	
		JSONObject jsonObject = new JSONObject ();
		jsonObject.AddField ("traPosX", transform.localPosition.x);
		jsonObject.AddField ("traPosY", transform.localPosition.y);
		jsonObject.AddField ("traPosZ", transform.localPosition.z);
		jsonObject.AddField ("traScaX", transform.localScale.x);
		jsonObject.AddField ("traScaY", transform.localScale.y);
		jsonObject.AddField ("traScaZ", transform.localScale.z);
		jsonObject.AddField ("ac", animeCounter);
		jsonObject.AddField ("kind", kind);
		jsonObject.AddField ("aDead", autoDead);
		jsonObject.AddField ("dFlag", deadFlag);
		jsonObject.AddField ("aTime", animeTime.getInterruptData ());

		return jsonObject;
	}
	/// <summary>リザルト用
	/// </summary>
	/// <param name="s">JSONObject型を受け取りメンバに格納</param>
	public void setInterruptData(JSONObject s)
	{
		transform.localPosition				= new Vector3 (float.Parse (s.GetField ("traPosX").print ()), float.Parse (s.GetField ("traPosY").print ()), float.Parse (s.GetField ("traPosZ").print ()));
		transform.localScale				= new Vector3 (float.Parse (s.GetField ("traScaX").print ()), float.Parse (s.GetField ("traScaY").print ()), float.Parse (s.GetField ("traScaZ").print ()));
		animeCounter						= int.Parse (s.GetField ("ac").print ());
		kind                				= int.Parse (s.GetField ("kind").print ());
		autoDead            				= int.Parse (s.GetField ("aDead").print ());
		deadFlag            				= int.Parse (s.GetField ("dFlag").print ());
		animeTime.setInterruptData              (s.GetField ("aTime"));
		// A finished effect is restored as inactive, the same state a non-auto-destroy effect ends
		// in.
		if (deadFlag != 0) {
			gameObject.SetActive (false);
		}
	}
}
