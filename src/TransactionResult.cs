/// <summary>
/// Failed is 0, so an unset result reads as Failed; Completed is 2.
/// </summary>
public enum TransactionResult
{
	Failed,
	Cancelled,
	Completed
}
