/// <summary>
/// Challenge values with a meaning of their own.
/// </summary>
public static class Challenge
{
    // The level has no challenge
    public const ChallengeType None = ChallengeType.None;

    // No challenge that could be completed: the level has none
    public const ChallengeType Invalid = ChallengeType.None;
}
