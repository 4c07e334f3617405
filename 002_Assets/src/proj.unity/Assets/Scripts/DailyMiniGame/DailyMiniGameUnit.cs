/*
 * Character image with an optional floating shadow, driven by a small attack state machine.
 * Setters supply kind, unit id and timing values; GetAtlasName and GetSpriteName turn kind, unit
 * id, anime_id_ and anime_count_ into the sprite key, and AttachSprite applies it.
 * RequestAttackAnimation installs Update_AttackBefore in update_function_, and each step installs
 * the next: wind-up, attack with voice and sound, return to the wait pose, then a final wait
 * before the optional callback. IsAttackable reads anime_id_, and DailyMiniGameUnitManager uses it
 * to choose which units may attack.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyMiniGameUnit : DailyMiniGameSprite
{
	[SerializeField]
	protected Image image_shadow_;

	[SerializeField]
	protected Rides.TextureAtlasPivotAttach pivot_attach_image_;	// [NOTE have to independent for an attachment timing differences on play mode.]

	[SerializeField]
	protected Rides.TextureAtlasPivotAttach pivot_attach_shadow_;

	// ローカルメンバ -------------------------------------

	/// <summary>
	/// 識別するためのリニアID.
	/// </summary>
	public int Id { set { id_ = value; } }
	private int	id_;

	/// <summary>
	/// 陣営タイプ.
	/// </summary>
	public int Kind { set { kind_ = value; } }
	private int	kind_;

	/// <summary>
	/// UnitId.
	/// </summary>
	public int UnitId { set { unit_id_ = value; } }
	private int	unit_id_;

	/// <summary>
	/// ソート済みのインデックス(詳細見送り).
	/// </summary>
	public int SortedIndex { get { return sorted_index_; } set { sorted_index_ = value; } }
	private int sorted_index_;

	/// <summary>
	/// 浮いている判定.
	/// </summary>
	public bool IsFloating
	{
		get { return is_floating_; }
		// The shadow image is shown only while floating; AttachSprite also reads this flag to load
		// the shadow sprite and raise the pivot.
		set { is_floating_ = value; if (null != image_shadow_){ image_shadow_.gameObject.SetActive(is_floating_); } }
	} 
	private bool is_floating_;

	/// <summary>
	/// image_のTransform参照.
	/// </summary>
	public RectTransform ImageRectTransform
	{
		get { return image_.rectTransform; }
	}

	/// <summary>
	/// 攻撃の予備時間.
	/// </summary>
	public float TimeAttackBefor
	{
		set { time_attack_befor_ = value; }
	}
	private float time_attack_befor_;

	/// <summary>
	/// 待機状態での動きの速度.
	/// </summary>
	public float TimeStanceAnimeSpeed
	{
		set { time_stance_anime_speed_ = value; }
	}
	private float time_stance_anime_speed_;

	/// <summary>
	/// 攻撃の制動時間.
	/// </summary>
	public float TimeAttackSpeed
	{
		set { time_attack_speed_ = value; }
	}
	private float time_attack_speed_;

	/// <summary>
	/// 攻撃の動きの速度.
	/// </summary>
	public float TimeAttackAnimeSpeed
	{
		set { time_attack_anime_speed_ = value; }
	}
	private float time_attack_anime_speed_;

	/// <summary>
	/// 待機時間.
	/// </summary>
	public float TimeAttackWait
	{
		set { time_attack_wait_ = value; }
	}
	private float time_attack_wait_;

	/// <summary>
	/// ロット用カウンタ.
	/// </summary>
	public int LotFrameCounter
	{
		get { return lot_frame_counter_; }
		set { lot_frame_counter_ = value; }
	}
	private int	lot_frame_counter_;

	private int anime_id_;
	private int anime_count_;
	// 一時オブジェクト
	private WaitGameTimeObject timer_ = new WaitGameTimeObject();
	private WaitGameTimeObject wait_timer_ = new WaitGameTimeObject();

	private System.Action callback_animation_finished_;

	const int ANIME_WAIT = 0;
	const int ANIME_ATTACK_BEFOR = 2;
	const int ANIME_ATTACK = 3;

	// メソッド -------------------------------------
	/// <summary>
	/// アタック出来る状態か.
	/// </summary>
	public bool IsAttackable()
	{
		// Turns false when Update_AttackBefore runs, not when RequestAttackAnimation is called. It
		// turns true again once Update_AttackWait returns to the wait pose, before the final wait
		// and callback.
		return ANIME_WAIT == anime_id_;
	}

	/// <summary>
	/// 待機状態へ遷移依頼.
	/// </summary>
	public void RequestWaitAnimation()
	{
		// Stops any running attack at once: the unit goes back to the first wait frame and no step
		// stays installed, so the attack's callback is not called.
		anime_id_ = ANIME_WAIT;
		anime_count_ = 0;
		AttachSprite();
		this.update_function_ = null;
	}

	/// <summary>
	/// 攻撃状態へ遷移依頼.
	/// </summary>
	public void RequestAttackAnimation(System.Action callback = null)
	{
		update_function_ = Update_AttackBefore;
		callback_animation_finished_ = callback;
	}

	// SpriteImplement --------------------------------------

	/// <summary>
	/// スプライトを割り当て.
	/// </summary>
	public override void AttachSprite()
	{
		base.AttachSprite();
		image_.SetNativeSize();

		if (null != pivot_attach_image_)
		{
			pivot_attach_image_.AttachPivot();	// [NOTE have to independent for an attachment timing differences on play mode.]
		}

		if (is_floating_)
		{
			// The shadow uses the body sprite's name plus _s from the same atlas, e.g.
			// chara_1005_301_s.
			image_shadow_.sprite = SpriteManager.GetSprite( GetAtlasType(), GetSpriteName() + "_s", GetAtlasName() );
			image_shadow_.SetNativeSize();

			if (null != pivot_attach_shadow_)
			{
				pivot_attach_shadow_.AttachPivot();	// [NOTE have to independent for an attachment timing differences on play mode.]
			}

			// うき部分
			var pivot = image_.rectTransform.pivot;
			// The pivot height is the sprite's own pivot y times 0.125, divided by its rect
			// height: pivot y 64 and height 128 give 64 × 0.125 / 128 = 0.0625.
			float attach_float_rate = ((float)(image_.sprite.pivot.y * 0.125000f /* characters_.png依存 */) / image_.sprite.rect.height);
			pivot.y = attach_float_rate;
			image_.rectTransform.pivot = pivot;
		}
	}

	/// <summary>
	/// アトラスタイプを取得.
	/// </summary>
	protected override SpriteManager.Atlas GetAtlasType()
	{
		return SpriteManager.Atlas.CharaMotion;
	}

	/// <summary>
	/// スプライト名を取得.
	/// </summary>
	protected override string GetSpriteName()
	{
		string atals_name = GetAtlasName();

		int atlas_id = this.anime_id_ + 1;
		int frame = this.anime_count_ + 1;

		// With atlas name 1005, anime_id_ 2 and anime_count_ 0, the id is 3 and the frame is 01,
		// giving chara_1005_301.
		return "chara_" + atals_name + "_" + atlas_id + frame.ToString("D2");
	}

	/// <summary>
	/// アトラス名を取得.
	/// </summary>
	/// <returns>アトラスの名前を返す.</returns>
	protected override string GetAtlasName()
	{
		int kind = this.kind_ + 1;
		int unit_id = this.unit_id_ + 1;

		// Kind and unit id are shifted to start at 1, and the unit id is padded to three digits:
		// kind_ 0 and unit_id_ 4 give 1005.
		return kind.ToString() + unit_id.ToString("D3");
	}

	// ローカルメソッド -----------------------------------

	/// <summary>
	/// 再生:待機開始.
	/// </summary>
	private void Update_Wait()
	{
		this.AttachSprite();	// 暫定.
		this.update_function_ = null;
	}

	/// <summary>
	/// 再生:攻撃前の予備動作.
	/// </summary>
	private void Update_AttackBefore()
	{
		// Runs once. It starts wait_timer_ with time_attack_befor_ and hands over to
		// Update_Attack, so the attack pose comes only after that wait.
		this.anime_id_ = ANIME_ATTACK_BEFOR;	// 予備動作へ強制移行.
		this.anime_count_ = 0;
		this.AttachSprite();

		float launch_error = 0.0f;
		this.wait_timer_.startTime( this.time_attack_befor_ + launch_error );
		this.timer_.startTime( this.time_stance_anime_speed_ );
		this.update_function_ = Update_Attack;
	}

	//　再生:攻撃を開始.
	private void Update_Attack()
	{
		if (wait_timer_.checkWaitTime())
		{
			// The attack voice and the enemy-damage sound play on the frame the wind-up wait ends,
			// together with the switch to the attack pose.
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice( kind_, id_, BattleVoices.Pattern.ATTACK, true );
			SingletonMonoBehaviour<SoundManager>.Instance.playSe( SoundManager.SE.DAMAGE_ENEMY );

			this.anime_id_ = ANIME_ATTACK;	// 攻撃動作へ強制移行.
			this.anime_count_ = 0;
			this.AttachSprite();

			float launch_error = 0.0f;
			this.wait_timer_.startTime( this.time_attack_speed_ + launch_error );
			this.timer_.startTime( this.time_attack_anime_speed_ );
			this.update_function_ = Update_AttackWait;
		}
	}

	//　再生:攻撃終了後の動作.
	private void Update_AttackWait()
	{
		if( this.wait_timer_.checkWaitTime() ){
			// The unit is back in the wait pose here, so IsAttackable reports true again during
			// the following time_attack_wait_.
			this.anime_id_ = ANIME_WAIT;	// 待機状態へ強制移行.
			this.anime_count_ = 0;
			this.AttachSprite();

			this.wait_timer_.startTime( this.time_attack_wait_);
			this.update_function_ = Update_AttackFinishWait;
		}
	}

	//　再生:アニメーション終了時の待機.
	private void Update_AttackFinishWait()
	{
		if( this.wait_timer_.checkWaitTime() )
		{
			this.update_function_ = null;

			// Cleared after the call, so the callback fires once per attack.
			if( null != callback_animation_finished_ )
			{
				callback_animation_finished_();
				callback_animation_finished_ = null;
			}
		}
	}
}
