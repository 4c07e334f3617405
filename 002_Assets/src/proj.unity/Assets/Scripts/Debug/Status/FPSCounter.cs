/*
 * Counts frames, and each time Time.time passes the next one-second mark it shows the count as FPS
 * and moves the mark on by exactly one second. The first Update already reaches the mark set in
 * Start, so the first reading is 1FPS.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour {
	[SerializeField]
	private Text text_fps_;

	private int frame_count_;
	private float next_update_time_;

	void Awake () {
	}

	// Use this for initialization
	void Start () {
		frame_count_ = 0;
		next_update_time_ = Time.time;
	}
	// Update is called once per frame
	void Update () {
		frame_count_++;

		if (Time.time >= next_update_time_) {
			UpdateFps (frame_count_);
			frame_count_ = 0;
			next_update_time_++;
		}
	}

	private void UpdateFps (int fps) {
		text_fps_.text = fps + "FPS";
	}
}
