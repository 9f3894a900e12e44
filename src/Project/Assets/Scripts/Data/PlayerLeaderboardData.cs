/*
 * Builds the static leaderboard list on first access: the two combined entries first, then every
 * room in GameSettings.roomOrder except the treasure room, each room giving an _AllTime board
 * followed by a _Weekly board.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;

public static class PlayerLeaderboardData
{
	public const string ALL_ROOMS = "AllRooms";
	public const string ALL_ROOMS_CC = "AllRoomsCC";

	static List<LeaderboardData> m_leaderboards;

	public static List<LeaderboardData> leaderboards
	{
		get
		{
			if (m_leaderboards == null)
			{
				m_leaderboards = new List<LeaderboardData>();
				List<string> rooms = new List<string> { ALL_ROOMS, ALL_ROOMS_CC };
				rooms.AddRange(GameSettings.roomOrder.FindAll(x => x != GDEItemKeys.Room_TreasureRoom));
				for (int i = 0; i < rooms.Count; i++)
				{
					// With three rooms besides the treasure room this makes 10 boards, index 0
					// AllRooms_AllTime and 1 AllRooms_Weekly; the list is built once, so later
					// roomOrder changes are not picked up.
					m_leaderboards.Add(new LeaderboardData() { room = rooms[i], name = rooms[i] + "_AllTime" });
					m_leaderboards.Add(new LeaderboardData() { room = rooms[i], name = rooms[i] + "_Weekly" });
				}
			}
			return m_leaderboards;
		}
	}

	public static List<LeaderboardData> GetLeaderboardsByRoomName(string p_room)
	{
		return leaderboards.FindAll(x => x.room == p_room);
	}
}

[Serializable]
public class LeaderboardData
{
	public string name;
	//a room key, ALL_ROOMS or ALL_ROOMS_CC
	public string room;
}
