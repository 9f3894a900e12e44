using System;
using System.Collections.Generic;

[Serializable]
public class LoginBonusData
{
	//ticks of the day the last reward was collected
	public long lastRewardClaimTime;
	//which of the three rewards is collected next
	public int rewardBonusIndex;
	public List<LoginBonusRewardState> loginRewards;

	public LoginBonusData()
	{
		lastRewardClaimTime = 0;
		rewardBonusIndex = 0;
		loginRewards = new List<LoginBonusRewardState>();
	}
}

[Serializable]
public class LoginBonusRewardState
{
	//key of a GDELoginBonusRewardData
	public string id;
	public bool claimed;
}
