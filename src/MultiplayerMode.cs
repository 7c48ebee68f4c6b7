public enum MultiplayerMode
{
	Mode1,
	Mode2,
	Mode3
}
