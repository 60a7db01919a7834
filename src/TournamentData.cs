/*
 * Serializable tournament record with its own stage, time left and reward, plus a leaderboard
 * entry per user with rank, score, name, country and avatar.
 */
using UnityEngine;

[System.Serializable]
public class TournamentData
{
    public int tournamentId;
    public Stage stage;
    public int tournamentTimeLeft;
    public int rewardId;
    public int rewardRank;
}

[System.Serializable]
public class TournamentUser
{
	public int userId;
	public int rank;
	public int score;
	public string name;
	public string country;
	public int avatar;
}
