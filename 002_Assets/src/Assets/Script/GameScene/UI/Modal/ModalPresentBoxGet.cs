/*
 * Opens the present box modal with ModalBase.Open and keeps two optional callbacks on the
 * instance. The overrides below run them after the base class's opened and closed handlers, and a
 * null callback is skipped.
 */
using System;
using ValraLix;
using UnityEngine;

/// <summary>
/// プレゼントボックス受け取りモーダル.
/// </summary>
public class ModalPresentBoxGet : ModalBaseWithCallback
{
	protected Action callback_opened_;

	protected Action callback_closed_;

	/// <summary>
	/// プレゼントボックスのモーダルを開く
	/// </summary>
	/// <param name="callback_opened">Callback_opened.</param>
	/// <param name="callback_closed">Callback_closed.</param>
	/// <param name="other">Other.</param>
	public static ModalPresentBoxGet OpenWithCallback(Action callback_opened, Action callback_closed, GameObject other = null)
	{
		// The callbacks are assigned only after Open returns, so a handler that fired inside Open
		// itself would still see them as null.
		var obj = ModalBase.Open<ModalPresentBoxGet>("ModalPresentBoxGet", other);
		obj.callback_opened_ = callback_opened;
		obj.callback_closed_ = callback_closed;
		return obj;
	}

	#region ModalBaseWithCallback
	protected override void CallbackOpenedAnimation()
	{
		base.CallbackOpenedAnimation();
		if (null != callback_opened_)
		{
			callback_opened_();
		}
	}

	protected override void CallbackClosedAnimation()
	{
		base.CallbackClosedAnimation();
		if (null != callback_closed_)
		{
			callback_closed_();
		}
	}
	#endregion
}
