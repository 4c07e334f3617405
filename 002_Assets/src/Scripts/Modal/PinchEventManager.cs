using System;
using UnityEngine;

// 2本指のピンチで値 (拡大率) を最小~最大の間で変える
public class PinchEventManager : MonoBehaviour
{
	public float nowValue = 1f;
	public Action<float> onPinching;
	public Action<float> onEndPinch;

	private float minValue;
	private float maxValue = 1f;
	private float startDistance;	// ピンチ開始時の指の間隔
	private float startValue;
	private bool isPinching;

	public void ResetValue(float now, float min, float max)
	{
		nowValue = now;
		minValue = min;
		maxValue = max;
	}

	void Update()
	{
		if (Input.touchCount < 2) {
			if (isPinching) {
				isPinching = false;
				if (onEndPinch != null) {
					onEndPinch(nowValue);
				}
			}
			return;
		}
		float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
		if (!isPinching) {
			isPinching = true;
			startDistance = Mathf.Max(distance, 1f);
			startValue = nowValue;
			return;
		}
		nowValue = Mathf.Clamp(startValue * distance / startDistance, minValue, maxValue);
		if (onPinching != null) {
			onPinching(nowValue);
		}
	}
}
