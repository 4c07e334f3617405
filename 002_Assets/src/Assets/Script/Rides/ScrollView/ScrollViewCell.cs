using UnityEngine;
using UnityEngine.UI;

namespace Rides
{
	/// <summary>
	/// リストのセル.
	/// </summary>
	public class ScrollViewCell : MonoBehaviour
	{
		/// <summary>
		/// リストのどこに位置しているか
		/// </summary>
		int index_ = -1;
		public int Index { get { return index_; } set { index_ = value; } }

		/// <summary>
		/// セットアップ。オーバーライド必須
		/// </summary>
		public virtual void Setup(){}

		/// <summary>
		/// レイアウト。オーバーライド必須
		/// </summary>
		public virtual void Layout(){}
	}
}
