/*
 * Lists the information dialog kinds, grouped by store, transaction, social networking and
 * confirmation prompts.
 */
namespace UIDialogs
{
	public enum InformationDialogType
	{
		CantAccessStore,
		CantMakePayments,
		TransactionCompleted,
		FakeTransactionOption,
		TransactionFailed,
		SocialNetworkingError,
		SocialNetworkingInput,
		ConfirmApplicationQuit,
		ConfirmDisplaySettings
	}
}
