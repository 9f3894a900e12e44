/*
 * Decides when the login reward offer should appear, and fills the player's reward slots with one
 * random reward from each tier of the game data.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDataEditor;
using System;

public class LoginBonusController : CnCController{

	protected bool m_showLoginRewards;
	public bool showLoginRewards{
		get{ return m_showLoginRewards;}
	}

	public LoginBonusController(){
	}

	/// <summary>
	/// Compares midnight today with the last claim time. For example, after a claim on Monday at
	/// 20:00, Tuesday's midnight is only 4 hours later, so the offer first shows on Wednesday.
	/// </summary>
	public void checkForLoginRewards(){
		m_showLoginRewards = false;
		LoginBonusData lbData = m_dataController.playerData.loginBonusData;
		DateTime now = DateTime.Today;
		// A claim time of zero becomes midnight on the first day of year 1, so a player who never
		// claimed is always shown the offer.
		DateTime lastTime = new DateTime (lbData.lastRewardClaimTime);
		double timeSinceLastClaim = (now - lastTime).TotalHours;
		if (timeSinceLastClaim >= 24) {
			m_showLoginRewards = true;
			// New rewards are rolled only when the bonus index is back at 0. Otherwise, the
			// existing reward list is kept.
			if (lbData.rewardBonusIndex == 0) {
				reloadLoginRewards ();
			}
		}
	}

	/// <summary>
	/// Replaces the reward list with exactly three rewards, in LOW, MEDIUM, HIGH order. Tier names
	/// are matched case-sensitively.
	/// </summary>
	public void reloadLoginRewards(){
		LoginBonusData lbData = m_dataController.playerData.loginBonusData;
		List<GDELoginBonusRewardData> dataList = GameDataEditor.GDEDataManager.GetAllItems<GDELoginBonusRewardData>();

		List<GDELoginBonusRewardData> lowList = dataList.FindAll(delegate(GDELoginBonusRewardData x) {
			return x.tier.Equals ("LOW");
		});
		List<GDELoginBonusRewardData> mediumlList = dataList.FindAll(delegate(GDELoginBonusRewardData x) {
			return x.tier.Equals ("MEDIUM");
		});
		List<GDELoginBonusRewardData> highList = dataList.FindAll(delegate(GDELoginBonusRewardData x) {
			return x.tier.Equals ("HIGH");
		});

		lbData.loginRewards = new List<LoginBonusRewardState> ();
		LoginBonusRewardState reward = new LoginBonusRewardState ();
		// Random.Range with integers excludes the upper bound, so every index is valid. An empty
		// tier gives index 0 and the lookup throws.
		reward.id = lowList [UnityEngine.Random.Range (0, lowList.Count)].Key;
		lbData.loginRewards.Add (reward);

		reward = new LoginBonusRewardState ();
		reward.id = mediumlList [UnityEngine.Random.Range (0, mediumlList.Count)].Key;
		lbData.loginRewards.Add (reward);

		reward = new LoginBonusRewardState ();
		reward.id = highList [UnityEngine.Random.Range (0, highList.Count)].Key;
		lbData.loginRewards.Add (reward);
	}
}
