using UnityEngine;

/// <summary>
/// 派遣結果演出のサン
/// </summary>
public class SunDispatch : MonoBehaviour
{
	// 状態
	const int STATE_WAIT = 1;		// 待機
	const int STATE_FALL = 2;		// 落ちる
	const int STATE_ROLL = 3;		// 転がる

	const float FALL_TIME = 0.5f;
	const float FALL_HEIGHT = 300f;
	const float ROLL_TIME = 4f;
	const float ROLL_WIDTH = 1200f;
	const float ROLL_ANGLE = 360f;	// 1秒に回る角度

	private Vector2 mPos;
	private int mState;

	public void Init()
	{
		mState = 0;
		transform.localEulerAngles = Vector3.zero;
	}

	public void Init(Vector2 pos)
	{
		SetPos(pos);
		Init();
	}

	public void SetPos(Vector2 pos)
	{
		mPos = pos;
		(transform as RectTransform).anchoredPosition = pos;
	}

	public void SetState(int state)
	{
		mState = state;
		RectTransform rt = transform as RectTransform;
		if (state == STATE_FALL) {
			MyTween.Add(gameObject, FALL_TIME).Move2D(rt.anchoredPosition - new Vector2(0f, FALL_HEIGHT), MyTween.EaseBounceOut);
		} else if (state == STATE_ROLL) {
			MyTween.Add(gameObject, ROLL_TIME).Move2D(rt.anchoredPosition + new Vector2(ROLL_WIDTH, 0f));
		} else if (state == STATE_WAIT) {
			SetPos(mPos);
			transform.localEulerAngles = Vector3.zero;
		}
	}

	void Update()
	{
		if (mState == STATE_ROLL) {
			transform.Rotate(0f, 0f, -ROLL_ANGLE * Time.deltaTime);
		}
	}
}
