public enum UpdateResult
{
	KeepMe,
	DestroyMe
}
