/// <summary>
/// Tracks a multiplayer match's mode and round count. Remaining rounds start equal to the total and
/// both win counts start at zero, and callers update them afterwards.
/// </summary>
public class MultiplayerGameInfo
{
	public int Rounds { get; private set; }

	public int RemainingRounds { get; set; }

	public MultiplayerMode Mode { get; private set; }

	public int RoundsWonPlayer1 { get; set; }

	public int RoundsWonPlayer2 { get; set; }

	public MultiplayerGameInfo(MultiplayerMode mode, int rounds)
	{
		Mode = mode;
		Rounds = rounds;
		RemainingRounds = rounds;
		RoundsWonPlayer1 = 0;
		RoundsWonPlayer2 = 0;
	}
}
