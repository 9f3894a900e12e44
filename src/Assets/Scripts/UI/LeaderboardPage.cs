/*
 * Shows PlayFab leaderboards on a journal page and tracks weekly-challenge prizes. Each tab page
 * covers a pair of adjacent leaderboard entries, and the saved category, 0 for all-time and 1 for
 * weekly, picks one of the pair. OpenPage chooses between offline, account-prompt and regular
 * content; in the regular case the tab navigator's PageSelected event drives OnPageSelected and
 * then SetCurrentLeaderboard. That method sends two requests tagged with the leaderboard name. For
 * weekly boards, the player's result is compared with a saved version number, which can trigger a
 * request on the previous version to set a pending prize. Update animates that prize and
 * OnGetPrizeButton claims it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameDataEditor;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPage : JournalPage
{

	/// <summary>
	/// Index into PlayerLeaderboardData.leaderboards and the per-leaderboard saved prize lists:
	/// currentIndex is page * 2 and the category is added, so page 3 in weekly gives 3 * 2 + 1 = 7.
	/// </summary>
	public int Index
	{
		get
		{
			return currentIndex + currentCategory;
		}
	}
	/// <summary>
	/// Kept in saved journal data so the choice survives reopening; every assignment writes and
	/// saves immediately.
	/// </summary>
	public int currentCategory
	{
		get { return m_dataController.playerData.journalData.leaderboardCategory; }
		set
		{
			m_dataController.playerData.journalData.leaderboardCategory = value;
			m_dataController.Save();
		}
	}

	public RectTransform layout;
	public RectTransform contentRect;
	public LeaderboardItem leaderboardItemPrefab;
	public CanvasGroup loadingCanvas;
	public Button switchCategoryButton;

	/// <summary>
	/// playerUnder100Item shows the player's own row when it falls inside the 100 fetched rows, and
	/// playerOver100Item shows it when it does not; at most one is active.
	/// </summary>
	public LeaderboardItem playerUnder100Item;
	public LeaderboardItem playerOver100Item;

	public PageTabNavigator pageTabNavigator;
	public TextMeshProUGUI pageTitle;
	public TextMeshProUGUI pageSubTitle;
	public Image pageHeader;

	public RectTransform regularContent;
	public RectTransform noInternetContent;
	public RectTransform solvavanAccountContent;
	public Button createSolvavanAccountButton;

	public Toggle prizeToggle;
	public GameObject prizeInfoContainer;
	public RectTransform regularPresentIcon;
	public RectTransform goldenPresentIcon;
	public Button regularRewardButton;
	public Button goldenRewardButton;

	/// <summary>
	/// Needs one sprite per tab page, indexed by page number in OnPageSelected.
	/// </summary>
	public List<Sprite> pageHeaders;

	/// <summary>
	/// Even base index, page * 2, set by OnPageSelected.
	/// </summary>
	private int currentIndex;
	/// <summary>
	/// Leaderboard most recently requested; list results whose CustomData name differs from it are
	/// discarded as stale.
	/// </summary>
	private LeaderboardData current;
	/// <summary>
	/// Only updated from a list result that carries NextReset; until then it keeps its previous or
	/// default value and the countdown is computed from that.
	/// </summary>
	private System.DateTime nextReset;
	private RectTransform presentIcon;
	private bool shaking;
	/// <summary>
	/// Shake state used by Update: it idles for shakeStartDelay seconds, then runs 16 steps of 0.06
	/// s, then idles again.
	/// </summary>
	private float shakeTimer;
	private int shakeCount;
	private Vector2 originalPresentPos;
	private int shakeDir = 1;
	private float shakeStartTimer;
	private float shakeStartDelay = 2f;
	/// <summary>
	/// True while a loot box screen is open; cleared by OnExitRewardScreen through closeComplete,
	/// and polled by OpenRewardScreen.
	/// </summary>
	private bool openingReward;

	public override void OpenPage()
	{
		base.OpenPage();
		// With no network, only the offline content is shown and no listeners or requests are set
		// up.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			TomUtils.SetActive(noInternetContent, true);
			TomUtils.SetActive(regularContent, false);
			TomUtils.SetActive(solvavanAccountContent, false);
		}
		else
		{
			if (m_dataController.IsSignedIntoSolvavanAccount)
			{
				TomUtils.SetActive(noInternetContent, false);
				TomUtils.SetActive(regularContent, true);
				TomUtils.SetActive(solvavanAccountContent, false);
				currentIndex = 0;
				pageTabNavigator.Initialize();
				// Removing before adding keeps exactly one subscription even when the page is
				// opened repeatedly.
				pageTabNavigator.PageSelected -= OnPageSelected;
				pageTabNavigator.PageSelected += OnPageSelected;
				// Each tab holds an all-time and a weekly entry, so, for example, 10 leaderboards
				// give 5 tabs.
				pageTabNavigator.SetPageCount(PlayerLeaderboardData.leaderboards.Count / 2);
				// SetPageActive raises PageSelected synchronously, so OnPageSelected runs here and
				// starts loading the saved page; the subscription above must already exist.
				pageTabNavigator.SetPageActive(m_dataController.playerData.journalData.leaderboardPage);

				TomUtils.SetActive(prizeToggle, false);
				prizeInfoContainer.SetActive(false);
				prizeToggle.onValueChanged.RemoveListener(OnPrizeToggle);
				prizeToggle.onValueChanged.AddListener(OnPrizeToggle);

				switchCategoryButton.onClick.RemoveListener(OnSwitchCategory);
				switchCategoryButton.onClick.AddListener(OnSwitchCategory);
				pageSubTitle.text = currentCategory > 0 ? "Weekly Challenge" : "All Time";
				// The prize toggle is only offered for the weekly category.
				TomUtils.SetActive(prizeToggle, currentCategory > 0);

				createSolvavanAccountButton.onClick.RemoveListener(OnCreateSolvavanAccountButton);
				createSolvavanAccountButton.onClick.AddListener(OnCreateSolvavanAccountButton);

				// Rest position for whichever present icon Update shakes, and the position it is
				// put back to after each burst.
				originalPresentPos = regularPresentIcon.anchoredPosition;

				regularRewardButton.onClick.RemoveListener(OnGetPrizeButton);
				regularRewardButton.onClick.AddListener(OnGetPrizeButton);
				goldenRewardButton.onClick.RemoveListener(OnGetPrizeButton);
				goldenRewardButton.onClick.AddListener(OnGetPrizeButton);
			}
			else
			{
				// Not signed in: only the account prompt is shown, with its create-account button
				// wired.
				TomUtils.SetActive(noInternetContent, false);
				TomUtils.SetActive(regularContent, false);
				TomUtils.SetActive(solvavanAccountContent, true);
				createSolvavanAccountButton.onClick.RemoveListener(OnCreateSolvavanAccountButton);
				createSolvavanAccountButton.onClick.AddListener(OnCreateSolvavanAccountButton);
			}
		}
	}

	public void OnPrizeToggle(bool isOn)
	{
		prizeInfoContainer.SetActive(isOn);
	}

	public void OnGetPrizeButton()
	{
		StartCoroutine(OpenRewardScreen());
	}

	private IEnumerator OpenRewardScreen()
	{
		openingReward = true;
		// Read before the loop below clears the golden flags, so the right charm is shown.
		bool prizeClaimedIsGolden = m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizeIsGolden[Index];
		string charmName = prizeClaimedIsGolden ? GDEItemKeys.Charm_goldenSolvavanCharm : GDEItemKeys.Charm_solvavanCharm;
		CharmState state = m_dataController.playerData.charmData.GetCharmState(charmName);
		LootBoxRewardScreen lootBox = m_viewController.open<LootBoxRewardScreen>(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
		// The coroutine waits until this event clears openingReward.
		lootBox.closeComplete += OnExitRewardScreen;
		lootBox.setupCharmReward(state, LootBoxRewardScreen.LootBoxType.NORMAL);
		// Clears state for every leaderboard, not just the current one: even indices get version
		// 0, and odd (weekly) indices lose their pending prize and golden flags and get version
		// 1000000000. The loop bound comes from weeklyChallengePendingPrizes, so the version and
		// golden lists must be at least as long.
		for (int i = 0; i < m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizes.Count; i++)
		{
			if (i % 2 == 0)
			{
				m_dataController.playerData.leaderboardSavedData.weeklyChallengesVersion[i] = 0;
			}
			else
			{
				m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizeIsGolden[i] = false;
				m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizes[i] = false;
				m_dataController.playerData.leaderboardSavedData.weeklyChallengesVersion[i] = 1000000000;
			}
		}
		// Saved before waiting, so the claim is stored even if the screen stays open.
		m_dataController.Save();
		while (openingReward)
		{
			yield return null;
		}
		m_viewController.close(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
		// A golden prize also shows the regular charm, on a second loot box screen opened after
		// the first one closes.
		if (prizeClaimedIsGolden)
		{
			openingReward = true;
			charmName = GDEItemKeys.Charm_solvavanCharm;
			state = m_dataController.playerData.charmData.GetCharmState(charmName);
			lootBox = m_viewController.open<LootBoxRewardScreen>(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
			lootBox.closeComplete += OnExitRewardScreen;
			lootBox.setupCharmReward(state, LootBoxRewardScreen.LootBoxType.NORMAL);
			while (openingReward)
			{
				yield return null;
			}
			m_viewController.close(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
		}
	}

	private void OnExitRewardScreen()
	{
		openingReward = false;
	}

	public void OnPageSelected(int page)
	{
		m_dataController.playerData.journalData.leaderboardPage = page;
		// For example, page 2 gives currentIndex 4; Index then adds the category so the selected
		// category is kept across pages.
		currentIndex = page * 2;
		LeaderboardData leaderboard = PlayerLeaderboardData.leaderboards[Index];
		// The two aggregate rooms get fixed titles; any other room takes its name from room data,
		// in upper case.
		if(leaderboard.room.Equals(PlayerLeaderboardData.ALL_ROOMS))
		{
			pageTitle.text = "NORMAL MODE CLEAR TIME";
		}
		else if (leaderboard.room.Equals(PlayerLeaderboardData.ALL_ROOMS_CC))
		{
			pageTitle.text = "CC MODE CLEAR TIME";
		}
		else 
		{
			GDERoomData roomData = new GDERoomData(leaderboard.room);
			pageTitle.text = roomData.name.ToUpper();
		}
		
		pageHeader.sprite = pageHeaders[page];
		SetCurrentLeaderboard(PlayerLeaderboardData.leaderboards[Index]);

		// Persists the page number stored at the top of this method.
		m_dataController.Save();
	}

	public void OnSwitchCategory()
	{
		// Flips between 0 and 1; the property setter saves immediately.
		currentCategory = currentCategory > 0 ? 0 : 1;
		// Default text, overwritten below when the new category is weekly.
		pageSubTitle.text = "ALL TIME";
		TomUtils.SetActive(prizeToggle, currentCategory > 0);
		if (currentCategory > 0)
		{
			// The countdown uses nextReset from the last list result, which may belong to the
			// previous category until the new request returns; Update refreshes the text every
			// frame.
			long delta = nextReset.Ticks - System.DateTime.UtcNow.Ticks;
			System.TimeSpan span = new System.TimeSpan(delta);
			// With a day or more left the text shows days, hours and minutes, so 2 d 5 h 30 m 10 s
			// reads 2D 5H 30M; otherwise it shows hours, minutes and seconds.
			if (span.Days > 0)
			{
				pageSubTitle.text = string.Format("WEEKLY CHALLENGE\nENDS IN: <color=#EB4747>{0:N0}D {1:N0}H {2:N0}M</color>", span.Days, span.Hours, span.Minutes);
			}
			else
			{
				pageSubTitle.text = string.Format("WEEKLY CHALLENGE\nENDS IN: <color=#EB4747>{0:N0}H {1:N0}M {2:N0}S</color>", span.Hours, span.Minutes, span.Seconds);
			}
		}
		SetCurrentLeaderboard(PlayerLeaderboardData.leaderboards[Index]);
	}

	public void Update()
	{
		if (currentCategory > 0)
		{
			// SetCurrentLeaderboard hides the navigator while a request is loading, so the
			// countdown and present animation pause until it is shown again.
			if(!TomUtils.isActive(pageTabNavigator))
			{
				return;
			}
			//weekly so let's display a timer
			long delta = nextReset.Ticks - System.DateTime.UtcNow.Ticks;
			System.TimeSpan span = new System.TimeSpan(delta);
			if(span.Days > 0)
			{
				pageSubTitle.text = string.Format("WEEKLY CHALLENGE\nENDS IN: <color=#EB4747>{0:N0}D {1:N0}H {2:N0}M</color>", span.Days, span.Hours, span.Minutes);
			}
			else
			{
				pageSubTitle.text = string.Format("WEEKLY CHALLENGE\nENDS IN: <color=#EB4747>{0:N0}H {1:N0}M {2:N0}S</color>", span.Hours, span.Minutes, span.Seconds);
			}

			// A pending prize for the current leaderboard shows the matching present icon and
			// shakes it to draw attention.
			if (m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizes[Index])
			{
				//give that player a prize!
				if (m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizeIsGolden[Index])
				{
					presentIcon = goldenPresentIcon;
				}
				else
				{
					presentIcon = regularPresentIcon;
				}

				if (!TomUtils.isActive(presentIcon))
				{
					TomUtils.SetActive(presentIcon, true);
				}

				// Each 0.06 s step places the icon 1 unit left or right of its rest position,
				// alternating sides; on the 16th step it snaps back to rest and the burst ends.
				if (shaking)
				{
					shakeTimer += Time.deltaTime;
					if (shakeTimer >= 0.06f)
					{
						shakeTimer = 0f;
						shakeCount++;
						if (shakeCount >= 16)
						{
							shaking = false;
							shakeCount = 0;
							presentIcon.anchoredPosition = originalPresentPos;
						}
						else
						{
							presentIcon.anchoredPosition = originalPresentPos + Vector2.right * shakeDir;
							shakeDir = -shakeDir;
						}
					}
				}
				else
				{
					// Between bursts, wait shakeStartDelay (2 s) before starting the next one.
					shakeStartTimer += Time.deltaTime;
					if (shakeStartTimer >= shakeStartDelay)
					{
						shakeStartTimer = 0f;
						shaking = true;
					}
				}
			}
			else
			{
				// No pending prize on this weekly board: hide both icons.
				if (TomUtils.isActive(goldenPresentIcon))
				{
					TomUtils.SetActive(goldenPresentIcon, false);
				}
				if (TomUtils.isActive(regularPresentIcon))
				{
					TomUtils.SetActive(regularPresentIcon, false);
				}
			}
		}
		else
		{
			// The all-time category never shows a present.
			if (TomUtils.isActive(goldenPresentIcon))
			{
				TomUtils.SetActive(goldenPresentIcon, false);
			}
			if (TomUtils.isActive(regularPresentIcon))
			{
				TomUtils.SetActive(regularPresentIcon, false);
			}
		}
	}

	public void OnCreateSolvavanAccountButton()
	{
		SolvavanAccountScreen screen = m_viewController.open<SolvavanAccountScreen>(ViewDefinition.VALROVEL_ACCOUNT_SCREEN);
		screen.showCreateAccountDialogue(true);
	}

	public void SetCurrentLeaderboard(LeaderboardData leaderboard)
	{
		// Controls stay hidden and input is blocked until OnGetLeaderboardResult or
		// OnLeaderboardError shows them again.
		TomUtils.SetActive(pageTabNavigator, false);
		TomUtils.SetActive(switchCategoryButton, false);
		current = leaderboard;
		loadingCanvas.alpha = 1;
		loadingCanvas.blocksRaycasts = true;

		GetLeaderboardRequest leaderboardRequest = new GetLeaderboardRequest
		{
			MaxResultsCount = 100, //100 is max value
			StartPosition = 0,
			StatisticName = leaderboard.name
		};

		// The leaderboard name goes in CustomData so each callback can tell which request it
		// answers; the two requests run in parallel and may complete in either order.
		PlayFabClientAPI.GetLeaderboard(leaderboardRequest, OnGetLeaderboardResult, OnLeaderboardError, leaderboard.name);

		// One result around the player returns only the player's own entry.
		GetLeaderboardAroundPlayerRequest playerRequest = new GetLeaderboardAroundPlayerRequest
		{
			MaxResultsCount = 1,
			StatisticName = leaderboard.name
		};

		PlayFabClientAPI.GetLeaderboardAroundPlayer(playerRequest, OnGetLeaderboardAroundPlayer, OnLeaderboardError, leaderboard.name);
	}

	private void OnGetLeaderboardResult(GetLeaderboardResult result)
	{
		string name = result.CustomData.ToString();
		// The user switched pages before this response arrived; the response is ignored and the
		// loading overlay stays until the matching result arrives.
		if (!current.name.Equals(name))
		{
			Debug.LogFormat("leaderboard name does not equal given name. {0}/{1}", current.name, name);
			return;
		}
		//---clear previous
		for (int i = 0; i < layout.childCount; i++)
		{
			TomUtils.SetActive(layout.GetChild(i), false);
		}

		//set time for next reset
		if (result.NextReset != null)
		{
			nextReset = result.NextReset.Value;
		}

		List<PlayerLeaderboardEntry> information = new List<PlayerLeaderboardEntry>(result.Leaderboard);
		//list by rank
		//show 100
		//parse data
		TomUtils.SetActive(pageTabNavigator, true);
		TomUtils.SetActive(switchCategoryButton, true);
		loadingCanvas.alpha = 0;
		loadingCanvas.blocksRaycasts = false;

		// Each row is 12 units tall, so 100 entries give a content height of 1200.
		contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, information.Count * 12);
		for (int j = 0; j < information.Count; j++)
		{
			PlayerLeaderboardEntry entry = information[j];
			LeaderboardItem item;
			if (j >= layout.childCount)
			{
				item = Instantiate(leaderboardItemPrefab, layout);
			}
			else
			{
				item = layout.GetChild(j).GetComponent<LeaderboardItem>();
			}
			TomUtils.SetActive(item, true);
			item.SetLeaderboardEntry(entry);
		}
	}

	private void OnGetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerResult result)
	{
		// The statistic name is reused below to query the previous weekly version.
		string name = result.CustomData.ToString();

		if (result.Leaderboard.Count > 0)
		{
			//only ever be one.
			PlayerLeaderboardEntry entry = result.Leaderboard[0];
			// A stat value of zero or more counts as no score and hides the player's row; only
			// negative values are shown, for example -5230 gives 5230 > 0.
			if (-entry.StatValue <= 0)
			{
				TomUtils.SetActive(playerUnder100Item, false);
				TomUtils.SetActive(playerOver100Item, false);
			}
			else
			{
				// The list request covers positions 0 to 99, so a higher position gets the
				// separate row below the list.
				if (entry.Position > 99)
				{
					TomUtils.SetActive(playerUnder100Item, false);
					TomUtils.SetActive(playerOver100Item, true);
					playerOver100Item.SetLeaderboardEntry(entry);
				}
				else
				{
					TomUtils.SetActive(playerUnder100Item, true);
					TomUtils.SetActive(playerOver100Item, false);
					playerUnder100Item.SetLeaderboardEntry(entry);
				}
			}
		}
		else
		{
			TomUtils.SetActive(playerUnder100Item, false);
			TomUtils.SetActive(playerOver100Item, false);
		}

		//player is looking at weekly leaderboards and should we give them a gift?
		if (currentCategory > 0 && !m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizes[Index])
		{
			Debug.LogFormat("result = {0} player version = {1}", result.Version, m_dataController.playerData.leaderboardSavedData.weeklyChallengesVersion[Index]);
			//check when the last time the player got a prize for this challenge
			if (result.Version > m_dataController.playerData.leaderboardSavedData.weeklyChallengesVersion[Index])
			{
				//we want to get all information from that version
				m_dataController.playerData.leaderboardSavedData.weeklyChallengesVersion[Index] = result.Version - 1;
				GetLeaderboardAroundPlayerRequest prizeRequest = new GetLeaderboardAroundPlayerRequest
				{
					MaxResultsCount = 1,
					StatisticName = name,
					Version = result.Version - 1
				};

				PlayFabClientAPI.GetLeaderboardAroundPlayer(prizeRequest, OnGetLeaderboardAroundPlayerForPrize, OnLeaderboardError, result.Version);
			}
			else if (result.Version < m_dataController.playerData.leaderboardSavedData.weeklyChallengesVersion[Index])
			{
				//fixes an issue where we got mismatched wires
				m_dataController.playerData.leaderboardSavedData.weeklyChallengesVersion[Index] = result.Version;
			}
		}
	}

	private void OnGetLeaderboardAroundPlayerForPrize(GetLeaderboardAroundPlayerResult result)
	{
		// The current server version passed as CustomData by OnGetLeaderboardAroundPlayer.
		int versionSaved = (int)result.CustomData;
		// Writes to Index as it stands when this callback runs.
		if(result.Leaderboard.Count > 0)
		{
			PlayerLeaderboardEntry entry = result.Leaderboard[0];
			// No score in the previous week gives no prize; the saved version stays at Version - 1
			// as set before the request.
			if (-entry.StatValue <= 0)
			{
				m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizes[Index] = false;
				m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizeIsGolden[Index] = false;
			}
			else
			{
				// Position 3 or lower gives a golden prize and position 4 to 10 a regular one.
				// While a prize is pending, the check in OnGetLeaderboardAroundPlayer is skipped.
				if (entry.Position <= 3)
				{
					//yes!
					m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizes[Index] = true;
					m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizeIsGolden[Index] = true;
				}
				else if (entry.Position <= 10)
				{
					//yes!
					m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizes[Index] = true;
					m_dataController.playerData.leaderboardSavedData.weeklyChallengePendingPrizeIsGolden[Index] = false;
				}
				else
				{
					//no!
					//save that we've checked this already
					m_dataController.playerData.leaderboardSavedData.weeklyChallengesVersion[Index] = versionSaved;
				}
			}
		}
	}

	private void OnLeaderboardError(PlayFabError error)
	{
		// Either request failing restores the controls and the overlay; rows from the previous
		// load stay as they were.
		TomUtils.SetActive(pageTabNavigator, true);
		TomUtils.SetActive(switchCategoryButton, true);
		loadingCanvas.alpha = 0;
		loadingCanvas.blocksRaycasts = false;
		Debug.LogWarningFormat("Error getting leaderboard: {0}", error.GenerateErrorReport());
	}
}
