using DivinaMProtocol.Common;
using DivinaMProtocol.Consume;

public partial class PayStoreController
{
	/// <summary>
	/// The server's answer to a purchase (1900 is success; PayStoreModule has already shown any
	/// error). Success records a bought service, calls the stored success callback and shows the
	/// success message, whose close plays the VIP level-up or opens the attendance book; failure
	/// calls the stored failure callback.
	/// </summary>
	static void ConsumeHandler(ServerServiceEvent evt)
	{
		ConsumeFromReceiptRes res = evt != null ? evt.data as ConsumeFromReceiptRes : null;
		if (res == null || (int)res.iResultValue != 1900)
		{
			if (_FailedFunc != null)
			{
				_FailedFunc();
			}
			return;
		}

		AddedServiceData service = res.servicesData;
		bAddService = service != null;
		if (bAddService)
		{
			ModuleBase<PlayerDataModule>.Instance.AddedServices.AddService(service);
		}
		if (_SuccessFunc != null)
		{
			_SuccessFunc();
		}
		DNMTools.ShowMessage(ConstDataUtil.GetUIText((int)UITextType.PAY_STORE_PURCHASE_SUCCESS),
			ConstDataUtil.GetUIText((int)UITextType.CONFIRM), CloseSucssessMessageHandler);
	}
}
