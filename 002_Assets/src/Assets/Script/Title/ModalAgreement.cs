/// <summary>
/// 初回起動時の利用規約。はい:同意(保存する) いいえ:同意しない
/// </summary>
public class ModalAgreement : ModalWebViewYesNo
{
	public static ModalAgreement Open()
	{
		return Setup(ModalBase.Open<ModalAgreement>("ModalAgreement"), UrlDefine.Get(UrlDefine.Kind.NONE) + "webview/agreement", false);
	}

	public override void TouchYes()
	{
		if (Check()) {
			return;
		}
		GlobalData.Get().agreementCheck = GlobalData.Get().AGREEMENT_VERSION;
		GlobalData.Get().UserDataSave();
		base.TouchYes();
	}
}
