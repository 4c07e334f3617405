/*
 * Frame-based timeout: startTime sets the limit, and checkWaitTime, called once per frame, adds
 * Time.deltaTime and reports once the limit is strictly exceeded.
 */
using UnityEngine;

public class WaitTimeObject {
	public float timer = 0f;
	public float waitingTime;
	
	public void startTime(float _waitingTime){
		timer = 0.0f;
		waitingTime = _waitingTime;	
	}
	
	public bool checkWaitTime(){
		timer += Time.deltaTime; // 時間を更新
		if (timer > waitingTime) {
			return true;
		}
		return false;
	}
	
	public void reset(){
		timer = 0;	
	}
	
	public float getWaitTime(){
		// Becomes negative once the timer passes the limit.
		return waitingTime - timer;	
	}
}
