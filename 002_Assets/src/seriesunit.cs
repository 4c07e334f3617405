/*
 * Runs one wandering character on the series screen as a timer-driven state machine. Initialize
 * places the unit, and each frame UpdateExe advances waitTimer. When it reaches waitTime,
 * ActionSelect chooses randomly between standing and walking. While walking, trigger contacts with
 * other units can start mutual stuns and attacks, limited by an attack cooldown (canAttack and
 * attackWaitTimer). Taps, drags and Whistle interrupt the cycle, and Intaractable only lets taps
 * and drags through while the unit is stopped or walking.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SeriesUnit : MonoBehaviour {
	public SeriesUnit target;

	public Image emotion;
	public Image charactor;
	[SerializeField] protected Image sprite_shadow_;
	public EventTrigger eventTrigger;
	public Emotion emo;

	public bool turned;
	int group_id = 1;

	int kind;
	int unit_id;
	protected RectTransform rTrans;

	Vector2 minPos = new Vector2( 100f, 50f );
	Vector2 maxPos = new Vector2(1050f, 280f );

	Vector2 lineUpPos = Vector2.zero;

	enum MotionType {
		stop,
		walk,
		attack,
		damage,
		whistle,
		dragging,
	};
	MotionType nowMotion;
	float walkSpeed = 1;
	float waitTime;
	int animeCounter = 1;
	float animetionSpeed = 1;
	bool initialized;

	bool canAttack;
	bool attacked;
	Vector2 startPos = Vector2.zero;
	Vector2 targetPos = Vector2.zero;

	protected float animeTimer;
    float waitTimer;
	float attackWaitTimer;
	float attackWaitTime;

	protected float scale = 0.6f;

	public bool isPause;

	protected Rigidbody2D rigidbody2d;
	/// <summary>
	/// A unit can take part in a collision fight only when its cooldown has ended and it is stopped
	/// or walking.
	/// </summary>
	public bool attackCheck { get { return ( canAttack && ( nowMotion == MotionType.walk || nowMotion == MotionType.stop ) ); } }
	protected bool is_floating_ = false;

	private int attack_type_;
	private int move_type_;

	[SerializeField] protected Rides.TextureAtlasPivotAttach pivot_attach_image_;
	[SerializeField] protected Rides.TextureAtlasPivotAttach pivot_attach_shadow_;

	public int unitID { get { return unit_id; } }
	public int GroupId { get { return group_id; } }

	public int AttackType { get { return attack_type_; } }
	public int MoveType { get { return move_type_; } }

	public virtual void Initialize( int unit_id, int kind, int group_id, Vector2 pos ) {
		rigidbody2d = GetComponent<Rigidbody2D>();
		transform.localScale = Vector3.one * scale;
		this.unit_id = unit_id;
		this.kind = kind;
		this.group_id = group_id;
		this.lineUpPos = pos;
		// rTrans is only null on the first call, so the drag listener is added once even if
		// Initialize runs again.
		if( rTrans == null ) {
			rTrans = GetComponent<RectTransform>();
			var entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.Drag;
			entry.callback.AddListener( (data) => { OnDrag( (PointerEventData)data ); } );
			eventTrigger.triggers.Add( entry );
		}
		rTrans.anchoredPosition = lineUpPos;
		UnitData unit_data = GlobalData.Get().GetUnitData( unit_id, kind );
		if( unit_data != null ) {
			is_floating_ = UnitManager.IsFloatingUnit( unit_data );
			attack_type_ = ( int )unit_data.attack_type;
			move_type_ = ( int )unit_data.move_type;
			if( null != sprite_shadow_ ) {
				sprite_shadow_.gameObject.SetActive( is_floating_ );
			}
		}
		if( turned ) {
			Turn();
		}
		Stop( 0.5f );
		emo.Clear();
		Vector2 boxOffset = GetComponent<BoxCollider2D>().offset;
		// The collider is shifted by half the sprite width, and Turn negates this offset when the
		// unit faces the other way.
		boxOffset.x = charactor.GetComponent<RectTransform>().sizeDelta.x / 2f;
		GetComponent<BoxCollider2D>().offset = boxOffset;

		rTrans.sizeDelta = charactor.GetComponent<RectTransform>().sizeDelta;
		// Floating units grow taller by the sprite's pivot height.
		if( is_floating_ ) {
			Vector2 t = rTrans.sizeDelta;
			t.y += Mathf.Abs( charactor.sprite.pivot.y );
			rTrans.sizeDelta = t;
		}
		// Blocks collision fights for the first 2 seconds.
		SetAttackWait( 2f );
		// Set last, so UpdateExe does nothing until setup is done.
		initialized = true;
	}
	void Update() {
		UpdateExe();
	}

	protected virtual void UpdateExe() {
		if( !initialized )
			return;

		UpdateAttackWait();
		// waitTimer is frozen while dragging, so a drag never expires by itself.
		if ( nowMotion != MotionType.dragging) {
			waitTimer += Time.deltaTime;
			if (waitTimer >= waitTime) {
				waitTimer = 0;
				ActionSelect ();
				return;
			}
		}
		if( nowMotion == MotionType.whistle ) {
			// waitTimer is the lerp factor, so the unit reaches its lineup spot after 1 second. It
			// then stands for the rest of the 2.5-second whistle.
			rTrans.anchoredPosition = Vector2.Lerp( startPos, lineUpPos, waitTimer );
			if( waitTimer >= 1)
			{
				if( turned ) {
					Turn();
				}
				SetCharaSprite( 2, 2 );
			}
		} else if( nowMotion == MotionType.attack &&
			waitTimer >= waitTime - 1f && attacked == false ) {
			attacked = true;
			SoundManager.Instance.PlayBattleVoice( kind, unit_id, BattleVoices.Pattern.ATTACK, false );
			if( target != null ) {
				target.Attacked();
			}
			ViewEmotion( 50 );
			SetCharaSprite( 4, 1 );
		}
		if( nowMotion == MotionType.walk || nowMotion == MotionType.whistle ) {
			if( nowMotion == MotionType.whistle && waitTimer >= 1 )
				return;
			animeTimer += Time.deltaTime;
			if( animeTimer >= animetionSpeed ) {
				animeTimer = 0;
				animeCounter++;
				// Walking alternates frames 1 and 2, changing once every animetionSpeed seconds.
				if( animeCounter > 2 ) {
					animeCounter = 1;
				}
				SetCharaSprite( 2, animeCounter );
			}
		} else if( nowMotion == MotionType.dragging ) {
			animeTimer += Time.deltaTime;
			if( animeTimer >= 0.2f ) {
				animeTimer = 0;
				Turn();
			}
		}
	}

	void ActionSelect() {
		rigidbody2d.velocity = Vector2.zero;
		SetCharaSprite( 2, 2 );
		// The integer Range excludes the maximum, so the result is 0 or 1, an even choice between
		// Wait and Walk.
		int action = Random.Range( 0, 2 );
		if( action == 0 ) {
			Wait();
		} else {
			Walk();
		}
	}

	void Wait() {
		nowMotion = MotionType.stop;
		waitTime = Random.Range( 1f, 3f );
		SetCharaSprite( 2, 2 );
	}

	protected void Turn() {
		float rot = 180f ;
		if( turned ) {
			rot = 0;
		}
		charactor.transform.localRotation = Quaternion.Euler( 0, rot, 0 );
		pivot_attach_shadow_.transform.localRotation = Quaternion.Euler( 0, rot, 0 );
		turned = !turned;
		Vector2 boxOffset = GetComponent<BoxCollider2D>().offset;
		boxOffset.x = boxOffset.x * -1;
		GetComponent<BoxCollider2D>().offset = boxOffset;
	}

	void Walk() {
		nowMotion = MotionType.walk;
		walkSpeed = Random.Range( 1f, 5f );
		waitTime = walkSpeed;
		// Walk time is 1 to 5 seconds. A component that points further out of bounds is reversed.
		// For example, at x = 90 with vel.x = -1.3 the unit moves at +1.3.
		Vector2 vel = new Vector2( Random.Range( -2.5f, 2.5f ), Random.Range( -1f, 1f ) );
		if( ( rTrans.anchoredPosition.x < minPos.x && vel.x < 0 )|| ( rTrans.anchoredPosition.x > maxPos.x && vel.x > 0 ) ) {
			vel.x = -vel.x;
		}
		if( ( rTrans.anchoredPosition.y < minPos.y && vel.y < 0 ) || ( rTrans.anchoredPosition.y > maxPos.y && vel.y > 0 ) ) {
			vel.y = -vel.y;
		}
		rigidbody2d.velocity = vel;
		animeCounter = 1;
		animeTimer = 0;
		SetCharaSprite( 2, 1 );
		TurnCheck();

		ViewEmotion( 10 );
	}

	public void Stop( float time ) {
		rigidbody2d.velocity = Vector2.zero;
		waitTimer = 0;
		waitTime = time;
		// Setting targetPos to the current spot means a later stationary TurnCheck compares it
		// against startPos.
		targetPos = rTrans.anchoredPosition;
		SetCharaSprite( 2, 2 );
		nowMotion = MotionType.stop;
	}

	void Attack() {
		Stop( 0 );
		nowMotion = MotionType.attack;
		// Gives 0.5 to 2 seconds plus 1, so between 1.5 and 3 seconds. The cooldown lasts the same
		// time.
		waitTime = Random.Range( 0.5f, 2f );
		waitTime++;
		SetAttackWait( waitTime );
		SetCharaSprite( 3, 1 );
	}

	void Damage() {
		SoundManager.Instance.PlayBattleVoice( kind, unit_id, BattleVoices.Pattern.KNOCK_BACK, false );
		nowMotion = MotionType.damage;
		waitTimer = 0;
		waitTime = 1f;
		SetAttackWait( waitTime );
		SetCharaSprite( 5, 1 );
		ViewEmotion( 50 );
	}

	public void Attacked() {
		Damage();
	}

	public void Targeted( SeriesUnit unit ) {
		target = unit;
		Attack();
	}

	public void Stun() {
		Stop( 5 );
	}
	public void EnterCollisionUnit( Collider2D coll ) {
		if( canAttack == false )
			return;
		target = coll.GetComponent<SeriesUnit>();
        // A fight needs the other unit to be eligible and facing the opposite way.
        if ((target == null) || (target.attackCheck == false) || (turned == target.turned))
        {
            target = null;
            return;
        }

		// Each side attacks only if its attack type deals damage to the other's move type. Both
		// are first stunned for 5 seconds, and Attack then replaces the attacker's stun with its
		// attack timing.
		bool attack = UnitManager.GetAttackDamageRate( attack_type_, target.MoveType ) > 0f;
		bool reverse = UnitManager.GetAttackDamageRate( target.AttackType, move_type_ ) > 0f;

		if( attack || reverse ) {
			Stun();
			target.Stun();
			if( attack ) {
				Attack();
			}
			if( reverse ) {
				target.Targeted( this );
			}
		}
    }

	public void OnTap() {
        if( Intaractable() == false )
			return;
		Debug.Log( "-----Tap" );
		Stop( 0 );
		Damage();
	}

	public void OnDrag( PointerEventData eData ) {
		if( nowMotion != MotionType.dragging )
			return;
		float rate = GlobalData.Get().screenRate;

		Vector2 v = rTrans.anchoredPosition;
		// Dividing by screenRate turns the pointer delta in screen pixels into anchored units
		// before clamping to the walk area.
		v.x += eData.delta.x / rate;
		v.y += eData.delta.y / rate;
		rTrans.anchoredPosition = InnerAnchoredPosition( v );
	}

	protected virtual Vector2 InnerAnchoredPosition( Vector2 pos ) {
		pos.x = Mathf.Clamp( pos.x, minPos.x, maxPos.x );
		pos.y = Mathf.Clamp( pos.y, minPos.y, maxPos.y );
		return pos;
	}

	public void BiginDrag() {
        if( Intaractable() == false )
			return;
		Stop( 0 );
		// No collision fights start mid-drag. EndDrag allows them again after 0.5 seconds.
		canAttack = false;
		nowMotion = MotionType.dragging;
		ViewEmotion( 100 );
	}

	public void EndDrag() {
		SetAttackWait( 0.5f );
		waitTime = 0.5f;
		waitTimer = 0;
		nowMotion = MotionType.stop;
	}

	public void Whistle() {
		nowMotion = MotionType.whistle;
		targetPos = lineUpPos;
		startPos = rTrans.anchoredPosition;
		waitTimer = 0;
		waitTime = 2.5f;
		SetAttackWait( 6f );
		rigidbody2d.velocity = Vector2.zero;
		SetCharaSprite( 2, 1 );
		TurnCheck();
		ViewEmotion( 100 );
	}

	public bool MotionAttack() {
		// Returns false when the unit is already attacking with no target. Otherwise it clears the
		// target, so the hit at 1 second plays only the voice.
		if( target == null && nowMotion == MotionType.attack ) {
			return false;
		}
		target = null;
		rigidbody2d.velocity = Vector2.zero;
		nowMotion = MotionType.attack;
		attacked = false;
		waitTimer = 0;
		waitTime = 2;
		SetAttackWait( waitTime );
		SetCharaSprite( 3, 1 );
		return true;
	}
	public bool MotionDamage() {
		Stop( 3.3f );
		target = null;
		nowMotion = MotionType.damage;
		// Stop sets 3.3 seconds. Damage at 3.1 seconds resets the timer to a 1-second damage pose,
		// so the unit recovers at about 4.1 seconds.
		Invoke( "Damage", 3.1f );
		return true;
	}
	public void Clear() {
		// UpdateExe stays idle until Initialize runs again.
		initialized = false;
		rigidbody2d.velocity = Vector2.zero;
		charactor.sprite = null;
		sprite_shadow_.sprite = null;
		kind = 0;
		unit_id = 0;
		gameObject.SetActive( false );
	}

	void SetCharaSprite( int animeId, int counter ) {
		const int max_digit = 3;
		int kind_digit = kind + 1;
		// For example, kind 0, unit 4, anime 2, counter 1 gives imgID "1005" and the sprite
		// "chara_1005_201". The shadow is "chara_1005_201_s".
		string imgID = kind_digit.ToString() +(unit_id + 1).ToString( "D"+max_digit.ToString() );
		string spriteName = "chara_" + imgID + "_" + animeId + counter.ToString( "D2" );
		charactor.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.CharaMotion, spriteName, imgID );

		charactor.SetNativeSize();
		if( is_floating_ ) {
			sprite_shadow_.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.CharaMotion, spriteName +"_s", imgID );
			sprite_shadow_.SetNativeSize();
		}

		AttachTexturePivot();
	}

	void TurnCheck() {
		Vector2 velocity = rigidbody2d.velocity;
		if( velocity != Vector2.zero ) {
			// A turned value of true means the unit faces negative x. A moving unit faces along
			// its velocity, and a still unit such as a whistling one faces from startPos toward
			// targetPos.
			if( ( turned == true && velocity.x > 0 )
				|| ( turned == false && velocity.x < 0 ) ) {
				Turn();
			}
		} else {
			if( ( turned == true && targetPos.x > startPos.x )
				|| ( turned == false && targetPos.x < startPos.x ) ) {
				Turn();
			}
		}
	}

	protected virtual bool Intaractable() {
		if( nowMotion == MotionType.attack || nowMotion == MotionType.damage || nowMotion == MotionType.whistle || nowMotion == MotionType.dragging ) {
			return false;
		} else {
			return true;
		}
	}

	void SetAttackWait( float time ) {
		canAttack = false;
		attackWaitTime = time;
		attackWaitTimer = 0;
	}
	void UpdateAttackWait() {
		if( canAttack == false ) {
			attackWaitTimer += Time.deltaTime;
			if( attackWaitTimer >= attackWaitTime ) {
				canAttack = true;
				// Clearing attacked here lets the next attack land its hit.
				attacked = false;
			}
		}
	}

	void ViewEmotion( int rate ) {
		int rand = Random.Range( 0, 100 );
		// rand is from 0 to 99, so rate 10 gives an 11% chance and rate 100 always shows an
		// emotion.
		if( rand > rate )
			return;
		int emotionId = 1;
		switch( nowMotion ) {
		case MotionType.dragging:
			emotionId = 13;
			break;
		case MotionType.damage:
			emotionId = Random.Range( 11, 17 );
			break;
		case MotionType.attack:
			emotionId = Random.Range( 7, 11 );
			break;
		case MotionType.stop:
		case MotionType.walk:
			emotionId = Random.Range( 1, 8 );
			// Result 7 shows a character emotion for groups up to 6, and falls back to emotion 1
			// for other groups.
			if( emotionId == 7 && group_id <= 6 ) {
                emo.SetCharaEmotion( Emotion.eType.Chara1, 1, group_id );
                return;
			} else if( emotionId == 7 ) {
				emotionId = 1;
			}
			break;
		case MotionType.whistle:
			emotionId = 10;
			break;
		}
		emo.SetEmotion( ( Emotion.eType )emotionId, 1 );
	}

	void AttachTexturePivot() {
		if( null != pivot_attach_image_ ) {
			pivot_attach_image_.AttachPivot();
		}
		if( null != pivot_attach_shadow_ ) {
			pivot_attach_shadow_.AttachPivot();
		}
	}

	protected virtual void OnTriggerEnter2D( Collider2D coll ) {
		// Contacts only matter while walking. A "Frame" wall stops every unit, a "FrameFloating"
		// wall stops only floating units, and any other contact is checked as a fight.
		if( nowMotion != MotionType.walk )
			return;
		if( coll.tag == "Frame" ) {
			Stop( 0.1f );
			return;
		}
		if( is_floating_ && coll.tag == "FrameFloating" ) {
			Stop( 0.1f );
			return;
		}
		EnterCollisionUnit( coll );
	}
	protected virtual void OnTriggerExit2D( Collider2D coll ) {
	}
	/// <summary>
	/// Keeps stopping a unit that walks while still touching a wall, but does not start fights.
	/// </summary>
	void OnTriggerStay2D( Collider2D coll ) {
		if( nowMotion != MotionType.walk )
			return;
		if( coll.tag == "Frame" ) {
			Stop( 0.1f );
			ViewEmotion( 10 );
			return;
		}
		if( is_floating_ && coll.tag == "FrameFloating" ) {
			Stop( 0.1f );
			ViewEmotion( 10 );
			return;
		}
	}
}
