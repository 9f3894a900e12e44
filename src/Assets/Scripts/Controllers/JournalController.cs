/*
 * Decides whether the journal has anything unseen, using "new" flags and completed-but-unclaimed
 * states stored in player data. HasNewJournalEntry checks each category in turn. The remaining
 * methods set the flags when a friend is first met, a treasure is first eaten, or a charm or
 * flashlight is bought. Only SetNewFriend saves its change, so the other flag changes persist only
 * when something else saves the player data.
 */
using System.Collections.Generic;
using UnityEngine;

public class JournalController: CnCController {

	public JournalController(){
	}

	/// <summary>
	/// Checks stop at the first category that reports something. The result is the same in any
	/// order, but the earlier checks are cheaper to reach.
	/// </summary>
	public bool HasNewJournalEntry(){
		if (CheckDailies ()) {
			return true;
		}

		if (CheckNewEnemies ()) {
			return true;
		}

		if (CheckNewFriends ()) {
			return true;
		}

		if (CheckNewAchievements ()) {
			return true;
		}

		if (CheckNewTreasures ()) {
			return true;
		}

		if (CheckNewCharms ()) {
			return true;
		}

		if (CheckNewFlashlights ()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Of all the checks, only this one tolerates a missing data controller, missing player data,
	/// missing challenge data or null entries. In each of those cases it reports nothing new.
	/// </summary>
	public bool CheckDailies(){
		bool foundNew = false;
		List<DailyChallengeState> challenges = null;
		if (m_dataController != null && m_dataController.playerData != null && m_dataController.playerData.dailyChallengeData != null) {
			challenges = m_dataController.playerData.dailyChallengeData.currentChallenges;
		} 
		if (challenges != null && challenges.Count > 0) {
			for (int i = 0; i < challenges.Count; ++i) {
				if (challenges [i] == null) {
					continue;
				}

				// A challenge counts as new once it is complete but its reward has not been
				// claimed.
				if (challenges[i].complete && !challenges [i].claimed) {
					foundNew = true;
					break;
				} 
			}
		}
		return foundNew;
	}

	/// <summary>
	/// Returns true as soon as one bestiary entry is flagged new. An empty list gives false. Unlike
	/// CheckDailies, there is no null guard.
	/// </summary>
	public bool CheckNewEnemies(){
		bool foundNew = false;
		List<BeastiaryState> bestiaryStates = m_dataController.playerData.beastiaryData.beastiaryStates;
		for(int i = 0; i < bestiaryStates.Count; ++i){
			if (bestiaryStates[i].isNew) {
				foundNew = true;
				break;
			}
		}
		return foundNew;
	}

	public bool CheckNewFriends(){
		bool foundNew = false;
		List<FriendState> friendsStates = m_dataController.playerData.friendsData.friends;
		for(int i = 0; i < friendsStates.Count; ++i){
			if (friendsStates[i].isNew) {
				foundNew = true;
				break;
			}
		}
		return foundNew;
	}

	/// <summary>
	/// Like dailies, an achievement counts as new when it is complete and unclaimed, not through an
	/// isNew flag.
	/// </summary>
	public bool CheckNewAchievements(){
		bool foundNew = false;
		List<AchievementState> achievementStates = m_dataController.playerData.achievements.achievements;
		for(int i = 0; i < achievementStates.Count; ++i){
			if (achievementStates[i].complete && !achievementStates[i].claimed) {
				foundNew = true;
				break;
			}
		}
		return foundNew;
	}

	public bool CheckNewTreasures(){
		bool foundNew = false;
		List<TreasureState> treasureStates = m_dataController.playerData.treasureData.treasureStates;
		for(int i = 0; i < treasureStates.Count; ++i){
			if (treasureStates[i].isNew) {
				foundNew = true;
				break;
			}
		}
		return foundNew;
	}

	public bool CheckNewCharms(){
		bool foundNew = false;
		List<CharmState> charmStates = m_dataController.playerData.charmData.charmStates;
		for (int i = 0; i < charmStates.Count; ++i) {
			if (charmStates [i].isNew) {
				foundNew = true;
				break;
			}
		}
		return foundNew;
	}

	public bool CheckNewFlashlights(){
		bool foundNew = false;
		List<FlashlightState> flashlightStates = m_dataController.playerData.flashlightStates;
		for(int i = 0; i < flashlightStates.Count; ++i){
			if (flashlightStates[i].isNew) {
				foundNew = true;
				break;
			}
		}
		return foundNew;
	}

	/// <summary>
	/// Only the first meeting sets the new flag and saves. Meeting the same friend again, or
	/// passing an unknown id, changes nothing.
	/// </summary>
	public void SetNewFriend(string id){
		FriendState friendState = m_dataController.playerData.friendsData.GetFriend(id);
		if (friendState != null && !friendState.met) {
			friendState.met = true;
			friendState.isNew = true;
			m_dataController.Save ();
		}
	}

	/// <summary>
	/// The flag is set only while eatenCount is zero or below, so only a treasure that has never
	/// been eaten is flagged.
	/// </summary>
	public void OnTreasureEaten(GameDataEditor.GDETreasureData treasureData){
		TreasureState treasureState = m_dataController.playerData.treasureData.getTreasureState (treasureData.Key);
		if (treasureState != null && treasureState.eatenCount <= 0) {
			treasureState.isNew = true;
		}
	}

	/// <summary>
	/// The charm state must exist for the key. After flagging it, any DailyChallengeButton in the
	/// scene is asked to refresh its notification badge.
	/// </summary>
	public void OnPurchasedCharm(string key){
		CharmState charmState = m_dataController.playerData.charmData.GetCharmState (key);
		charmState.isNew = true;

		DailyChallengeButton dailyChallengeBTN = GameObject.FindObjectOfType<DailyChallengeButton> ();
		if (dailyChallengeBTN) {
			dailyChallengeBTN.CheckForNotification ();
		} 
	}

	/// <summary>
	/// This mirrors OnPurchasedCharm for flashlights, and the flashlight state must exist for the
	/// key.
	/// </summary>
	public void OnPurchasedFlashlight(string key){
		FlashlightState flashlightState = m_dataController.playerData.GetFlashlightState (key);
		flashlightState.isNew = true;

		DailyChallengeButton dailyChallengeBTN = GameObject.FindObjectOfType<DailyChallengeButton> ();
		if (dailyChallengeBTN) {
			dailyChallengeBTN.CheckForNotification ();
		} 
	}
}
