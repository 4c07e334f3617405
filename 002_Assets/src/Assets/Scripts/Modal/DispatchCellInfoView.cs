using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 派遣リストのセル表示 (派遣先、時間、報酬、派遣キャラ数)
/// </summary>
public class DispatchCellInfoView : MonoBehaviour
{
	public Text mName;
	public Text mTime;
	public Text mReward;
	public Text mUnitCount;

	private DispatchCellInfo mInfo;
	private Action<DispatchCellInfo> mStartAction;
	private Action<DispatchCellInfo> mContinueAction;
	private Action<DispatchCellInfo> mResultAction;

	/// <param name="start">未派遣のセルを押した時</param>
	/// <param name="cont">派遣中のセルを押した時</param>
	/// <param name="result">派遣が終わったセルを押した時</param>
	public void SetData(DispatchCellInfo info, Action<DispatchCellInfo> start = null, Action<DispatchCellInfo> cont = null, Action<DispatchCellInfo> result = null)
	{
		mInfo = info;
		mStartAction = start;
		mContinueAction = cont;
		mResultAction = result;

		TimeSpan time = info.GetRemainingTime();
		mName.text = info.GetName();
		mTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
		mReward.text = info.GetItemText();
		mUnitCount.text = string.Format("{0}/{1}", info.GetNowData().unit_cnt, info.GetIndication());
	}

	/// <summary>
	/// セルタッチ
	/// </summary>
	public void TouchCell()
	{
		Action<DispatchCellInfo> action = (mInfo.GetNowData().id == 0) ? mStartAction
			: (mInfo.GetRemainingTime() > TimeSpan.Zero) ? mContinueAction : mResultAction;
		if (action != null) {
			action(mInfo);
		}
	}
}
