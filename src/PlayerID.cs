public enum PlayerID
{
	Player1,
	Player2
}
