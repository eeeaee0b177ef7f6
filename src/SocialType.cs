/// <summary>
/// The two social views, achievements and leaderboard, numbered 0 and 1.
/// </summary>
public enum SocialType
{
    Achievements,
    Leaderboard
}
