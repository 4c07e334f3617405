/*
 * Displays a simple animated UI character that can walk and run through an attack cycle.
 * CreateObjectInit builds it from a prefab, calls SetData and then Init. Each frame it is not
 * paused, UpdateAnimation moves it while walking, and in attack states waitTime steps it through
 * ATTACK_BEFOR, ATTACK, ATTACK_AFTER and back to WAIT. animeTime separately advances animation
 * frames. Each sprite change resizes the image to its native size times scaleRate and mirrors it
 * when reversed.
 */
using Rides;

using UnityEngine;
using UnityEngine.UI;


public class UnitBaseSimple : MonoBehaviour {

	public const int ANIME_WAIT = 0;
	public const int ANIME_WALK = 1;
	public const int ANIME_ATTACK_BEFOR = 2;
	public const int ANIME_ATTACK = 3;
	public const int ANIME_DAMAGE = 4;

	public const int STATE_WAIT = 0;
	public const int STATE_WALK = 1;
	public const int STATE_ATTACK_BEFOR = 2;
	public const int STATE_ATTACK = 3;
	public const int STATE_ATTACK_AFTER = 4;
	public const int STATE_SIZE = 5;

	public const int KIND_UNIT_ALLY = 0;
	public const int KIND_UNIT_ALLY_EX = 1;
	public const int KIND_UNIT_ENEMY = 2;
	public const int KIND_OBJECT_ALLY = 3;
	public const int KIND_OBJECT_ENEMY = 4;

	public Image animeSprite;
	public Emotion emotion;
	public UnitData unitData;
	protected RectTransform unitTrans;
	/// <summary>
	/// For example, group 3 and voice 12 give "Sounds/voice/03/012".
	/// </summary>
	private static readonly string FORMAT_SOUND_FILE_NAME = "Sounds/voice/{0:00}/{1:000}";

	protected Vector2 moveVec = new Vector2();
	private int animeCounter = 0;
	private int animeId = 0;

	/// <summary>
	/// Multiplies the sprite's native pixel size on every resize.
	/// </summary>
	private float scaleRate = 0.6f;
    public int state = STATE_WAIT;

	protected WaitGameTimeObject animeTime = new WaitGameTimeObject();
	protected WaitGameTimeObject waitTime = new WaitGameTimeObject();
	public bool isPause;
	private bool isReverse = false;
	public bool isPlayVoice = true;


	[SerializeField] public TextureAtlasPivotAttach texturer_pivot_attacher_;


	public static UnitBaseSimple CreateObjectInit(Vector2 _v, Transform _parent, UnitData _data, bool _isReverse)
	{
		var obj = CreateObject(_v, _parent);
		var unit = obj.SafeGetComponent<UnitBaseSimple>();
		// SetData must run before Init, because Init loads the first sprite from unitData.
		unit.SetData(_data, _isReverse);
		unit.Init();
		return unit;
	}

	const string UNIT_BASE_SIMPLE_RESOURCE_PATH = "Prefabs/Chara/UnitSimple";
	
	public static GameObject CreateObject(Vector2 _v, Transform _parent)
	{
		// Resources is tried first; the asset bundle is used only if the prefab is not found
		// there.
		var prefab = Resources.Load<GameObject>(UNIT_BASE_SIMPLE_RESOURCE_PATH);
		if (prefab == null)
		{
			prefab = AssetManager.instance.GetAssetFromBundle<GameObject>(UNIT_BASE_SIMPLE_RESOURCE_PATH);
		}
		var obj = (GameObject)Instantiate(prefab);

		obj.transform.SetParent(_parent);
		// SetParent keeps the world transform, which can change the local scale, so the scale is
		// reset to one.
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<RectTransform>().anchoredPosition = _v;
		return obj;
	}

	public void Update() {
		if(isPause == true) {
			return;
		}

		UpdateAnimation();
	}

	protected virtual void UpdateAnimation() {
		// The attack-before and attack states pass false, so the animation holds its last frame
		// instead of wrapping.
		bool loopFlag = true;

		if(state == STATE_WAIT) {
            
		} else if(state == STATE_WALK) {
			Move(unitData.walk_speed);

		} else if(state == STATE_ATTACK_BEFOR) {
            if (waitTime.checkWaitTime())
            {
                SetState(STATE_ATTACK);
            }
            loopFlag = false;

		} else if(state == STATE_ATTACK) {
            if (waitTime.checkWaitTime())
            {
                SetState(STATE_ATTACK_AFTER);
            }
            loopFlag = false;
        } else if (state == STATE_ATTACK_AFTER) {
            if (waitTime.checkWaitTime())
            {
                SetState(STATE_WAIT);
            }
        }

		// reset zeros only the elapsed time and keeps the length, so frames keep changing at the
		// interval SetState last chose.
		if((0 <= this.animeId) && animeTime.checkWaitTime() == true) {
			animeTime.reset();
			AnimePlay(loopFlag);
		}
	}

	public void Init() {
		if(animeSprite == null) {
			animeSprite = GetComponentInChildren<Image>();
		}
		unitTrans = transform as RectTransform;

		SetUnitSize();
	}


	public void SetData(UnitData _data, bool _isReverse) {

		Vector2 vec = new Vector2();

		// Enemies move left, and allies and all other kinds move right. Reversing flips x, so a
		// reversed enemy moves right.
		if(_data.kind == KIND_UNIT_ENEMY || _data.kind == KIND_OBJECT_ENEMY) {
			vec = new Vector2(-1f, 0f).normalized;
		} else if(_data.kind == KIND_UNIT_ALLY || _data.kind == KIND_UNIT_ALLY_EX) {
			vec = new Vector2(1f, 0f).normalized;
		} else {
			vec = new Vector2(1f, 0f).normalized;
		}

		unitData = _data;
		isReverse = _isReverse;
		if(isReverse == true) {
			vec.x = -vec.x;
		}
		moveVec = vec;
	}

	private void SetUnitSize() {
		// Performs the same sizing as UnitResize, but first loads the sprite for the current
		// animation.
		Sprite animeSp = getAnimeSprite();
		if(animeSp != null) {
			animeSprite.sprite = animeSp;
        }
		animeSprite.SetNativeSize();
		RectTransform rt_image = animeSprite.GetComponent<RectTransform>();
		Vector2 sizeDelta = rt_image.sizeDelta;
		sizeDelta *= scaleRate;
		rt_image.sizeDelta = sizeDelta;
		if(isReverse) {
			rt_image.localScale = new Vector3(-1, 1, 1);
		}
		else {
			rt_image.localScale = new Vector3(1, 1, 1);
		}

		if(null != texturer_pivot_attacher_)
		{
			texturer_pivot_attacher_.AttachPivot();
		}
	}

	public void SetMoveVec(Vector2 vec) {
		moveVec = vec;
	}

	public void SetScaleRate(float rate) {
		scaleRate = rate;
	}

	public void SetEmotion(Emotion.eType type, float dispTime) {
		emotion.SetEmotion(type, dispTime);
	}

	
	private Sprite getAnimeSprite() {
		// For kind 0, id 4, walk (1) and frame 1, the name is "chara_1005_202" in atlas group
		// "1005".
		string fileName = "chara_"+(unitData.kind+1).ToString ()+(unitData.id+1).ToString ("D3")+"_"+(animeId+1).ToString()+(animeCounter+1).ToString ("D2");
		return SpriteManager.GetSprite(SpriteManager.Atlas.CharaMotion, fileName, (unitData.kind+1).ToString ()+(unitData.id+1).ToString ("D3"));
	}

	//状態設定
	public virtual void SetState(int _state) {
		// Each state chooses its animation and timers. WAIT and ATTACK_AFTER leave animeTime as
		// the previous state set it.
		this.state = _state;
        if(state == STATE_WAIT) {
			AnimeStart(ANIME_WAIT);
		} else if(state == STATE_WALK) {
			AnimeStart(ANIME_WALK);
			animeTime.startTime(unitData.walk_anime_speed);
		} else if(state == STATE_ATTACK_BEFOR) {
			AnimeStart(ANIME_ATTACK_BEFOR);
			waitTime.startTime(unitData.attack_befor);
			animeTime.startTime(unitData.stance_anime_speed);
		} else if(state == STATE_ATTACK) {
			if(isPlayVoice) 
			{
				// Plays the attack voice only when isPlayVoice is set.
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.kind, unitData.id, BattleVoices.Pattern.ATTACK, false);
			}
			AnimeStart(ANIME_ATTACK);
			waitTime.startTime(unitData.attack_speed);
			animeTime.startTime(unitData.attack_anime_speed);
		} else if(state == STATE_ATTACK_AFTER) {
			AnimeStart(ANIME_WAIT);
			waitTime.startTime(unitData.attack_wait);
		}
	}

	protected void AnimeStart(int _animeId) {
		animeId = _animeId;
		animeCounter = 0;
		Sprite animImage = getAnimeSprite();
		if(animImage != null) {
			animeSprite.sprite = animImage;
			UnitResize(animeSprite);
		}
	}

	private void AnimePlay(bool _loopFlag) {
		// Walk has two frames and every other animation has one. Without looping, the counter
		// stops at the limit and the sprite is left unchanged. With looping, walk alternates
		// between frames 0 and 1.
		animeCounter++;
		int maxFlame = 1;
		if(animeId == ANIME_WALK) {
			maxFlame = 2;
		}

		if(animeCounter >= maxFlame) {
			if(_loopFlag == false) {
				return;
			} else {
				animeCounter = 0;
			}
		}

		Sprite animImage = getAnimeSprite();
		if(animImage != null) {
			animeSprite.sprite = animImage;
			UnitResize(animeSprite);
		}
	}

	private void UnitResize(Image animImage) {
		animImage.SetNativeSize();
		RectTransform rt_image = animImage.GetComponent ( typeof ( RectTransform ) ) as RectTransform;
		Vector2 sizeDelta = rt_image.sizeDelta;
		sizeDelta *= scaleRate;
		rt_image.sizeDelta = sizeDelta;
		// A negative x scale mirrors the image without changing its size.
		if(isReverse) {
			rt_image.localScale = new Vector3(-1, 1, 1);
		}
		else {
			rt_image.localScale = new Vector3(1, 1, 1);
		}

		if(null != texturer_pivot_attacher_)
		{
			texturer_pivot_attacher_.AttachPivot();
		}
	}

	public void Move(float _spd) {
		Vector2 pos = unitTrans.anchoredPosition;
		// Speed is divided by game_speed, while timers are multiplied by it. For example,
		// walk_speed 100 at game_speed 2 with a 0.02 s frame moves 1 unit.
		pos.x = pos.x + moveVec.x * _spd * Time.deltaTime / GlobalData.Get().game_speed;
		pos.y = pos.y + moveVec.y * _spd * Time.deltaTime / GlobalData.Get().game_speed;
		unitTrans.anchoredPosition = pos;
	}
	
	public void PlayBattleVoice( int pattern )
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.kind, unitData.id, (BattleVoices.Pattern)pattern, false);
	}

	public void PlayVoice(int voiceId)
	{		
		Voices.Data data = Voices.Get(voiceId);
		// Voices that belong to another character group are ignored.
		if (unitData.group_id != data.GroupId)
		{
			return; // 該当キャラじゃないのでreturn
		}		
		string path = string.Format(FORMAT_SOUND_FILE_NAME, data.GroupId, data.VoiceId);
		SingletonMonoBehaviour<SoundManager>.Instance.playVoice(data.Id, path);
	}

	public void Reverse()
	{
		// Flips both the movement direction and the mirroring so the two stay consistent.
		isReverse = ! isReverse;
		Vector2 vec = moveVec;
		vec.x = -vec.x;
		moveVec = vec;
		UnitResize(animeSprite);
	}
}
