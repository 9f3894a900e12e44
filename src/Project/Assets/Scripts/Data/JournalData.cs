using System;

[Serializable]
public class JournalData
{
	public bool initialized;
	public int currentPage;
	//0 all time, 1 weekly challenge
	public int leaderboardCategory;
	public int leaderboardPage;
}
