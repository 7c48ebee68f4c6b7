/// <summary>
/// Two players valued 0 and 1, with PlayerOne and PlayerTwo as equal aliases.
/// </summary>
public enum PlayerID
{
	Player1,
	Player2,
	PlayerOne = Player1,
	PlayerTwo = Player2
}
