using System;
using System.Collections;
using UnityEngine;

// ルームのキャラ: 希少なおでんを持っている間はそちらを向いて待ち、自分に落とされたら喜んで受け取る
public class RoomUnit : SeriesUnit
{
	private bool isGaze;
	private Vector2 gazePos;

	public bool IsInnerRareOden {
		get { return isGaze && RectTransformUtility.RectangleContainsScreenPoint(rTrans, gazePos, UICamera); }
	}

	private Camera UICamera { get { return RoomSceneManager.instance.mUICamera.GetComponent<Camera>(); } }

	public void StartGaze(Vector2 pos)
	{
		if (!gameObject.activeSelf) {
			return;
		}
		if (!isGaze) {
			isGaze = true;
			Stop(0f);
			emo.SetEmotionContinue(Emotion.eType.ODEN);
		}
		gazePos = pos;
		Vector2 local;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rTrans, pos, UICamera, out local);
		if ((local.x * 2f > rTrans.rect.xMin + rTrans.rect.xMax) != turned) {
			Turn();
		}
	}

	/// <param name="callback">おでんを受け取った時 (null: 受け取らない)</param>
	public void EndGaze(Action callback)
	{
		if (callback != null) {
			emo.SetEmotion(Emotion.eType.HEART, 1f);
			StartCoroutine(_Receive(callback));
		} else if (isGaze) {
			isGaze = false;
			emo.Clear();
		}
	}

	IEnumerator _Receive(Action callback)
	{
		yield return new WaitForSeconds(1f);
		isGaze = false;
		callback();
	}

	protected override void UpdateExe()
	{
		if (!isGaze && !isPause) {
			base.UpdateExe();
		}
	}

	// 部屋の床 (左右の壁の線と上下の線の間) に収める
	protected override Vector2 InnerAnchoredPosition(Vector2 pos)
	{
		RoomSceneManager rsm = RoomSceneManager.instance;
		pos.y = Mathf.Clamp(pos.y, rsm.BottomPos.y, (is_floating_ ? rsm.TopPosFloating : rsm.TopPos).y);
		pos.x = Mathf.Clamp(pos.x, LineX(rsm.LeftPos, pos.y), LineX(rsm.RightPos, pos.y));
		return pos;
	}

	// 線 (x1, y1, x2, y2) の高さ y での x
	private static float LineX(Vector4 line, float y)
	{
		return Mathf.Lerp(line.x, line.z, (y - line.y) / (line.w - line.y));
	}
}
