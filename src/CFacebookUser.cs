/// <summary>
/// Plain leaderboard entry holding a user's id, first name, score and rank.
/// </summary>
public class CFacebookUser
{
	public string m_id = string.Empty;
	public string m_name = string.Empty;
	public int m_score;
	public int m_rank;
}
