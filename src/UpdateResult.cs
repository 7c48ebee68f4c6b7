/// <summary>
/// KeepMe, Normal and Continue all equal 0; DestroyMe is 1, AtomStucking 2.
/// </summary>
public enum UpdateResult
{
	KeepMe,
	DestroyMe,
	AtomStucking,
	Normal = KeepMe,
	Continue = KeepMe
}
