/*
 * Plays grade-up effects one at a time from a queue. Request picks a random effect from the list
 * and enqueues it, so the same effect can be queued more than once. Update starts the head of the
 * queue, waits until it reports finished, then stops it. IsEffecting stays true until both the
 * active slot and the queue are empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DailyMiniGameGradeUpEffectManager : MonoBehaviour
{
	[SerializeField]
	private List<DailyMiniGameGradeUpEffectBase> list_gradeup_effcet_;

	private DailyMiniGameGradeUpEffectBase active_request_;
	private Queue<DailyMiniGameGradeUpEffectBase> queue_request_ = new Queue<DailyMiniGameGradeUpEffectBase>();

	/// <summary>
	/// エフェクト開始をリクエスト.
	/// </summary>
	public void Request()
	{
		// The list needs at least one entry: with Count 0, Random.Range returns 0 and the index is
		// out of range.
		int index = Random.Range(0, this.list_gradeup_effcet_.Count);
		this.queue_request_.Enqueue(this.list_gradeup_effcet_[index]);
	}

	/// <summary>
	/// 再生中か.
	/// </summary>
	public bool IsEffecting()
	{
		if(null != this.active_request_)
		{
			return true;
		}
		if( 0 < this.queue_request_.Count )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 一時停止.
	/// </summary>
	public void Pause()
	{
		if (null != this.active_request_)
		{
			this.active_request_.Pause();
		}
	}

	/// <summary>
	/// 再開始.
	/// </summary>
	public void Resume()
	{
		if (null != this.active_request_)
		{
			this.active_request_.Resume();
		}
	}

	// MonoBehaviour Method -------------------------------------------------

	void Update()
	{
		if (null != this.active_request_)
		{
			if (false == this.active_request_.IsFinishedAnimation())
			{
				return;
			}
			this.active_request_.Stop();
			// Because the slot is cleared here, the next queued effect starts on the following
			// frame, not this one.
			this.active_request_ = null;
		}
		else
		{
			if (0 < this.queue_request_.Count)
			{
				this.active_request_ = this.queue_request_.Dequeue();
				this.active_request_.Play();
			}
		}
	}
}
