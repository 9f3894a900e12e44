/*
 * Shows the player's current side task from NPC state: either defeat a number of an enemy or show
 * a charm. Each task has a cancel button that stays locked for one day after the last cancel. The
 * SetTask overloads fill the text and decide the lock, and Update re-checks the lock once a
 * minute. Cancelling goes through a confirmation popup; its continue action clears the quest,
 * stamps the cancel time, saves and re-renders through SetTask, which then hides the container.
 * questEnemy and questCharm record which kind was shown, so OnTaskCanceled knows which state to
 * clear.
 */
using GameDataEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SideTaskContainer : ViewComponent
{

	/// <summary>
	/// Seconds between lock checks. The timer starts at this value, so the first check happens on
	/// the first Update that needs it.
	/// </summary>
	public const float UPDATE_TIMER = 60;

	public TextMeshProUGUI taskDescription, taskCounter, timerLabel;
	public Button cancelTaskButton;
	public RectTransform cancelContainer;

	private bool shouldUpdateTimer;
	private float timer;
	/// <summary>
	/// Ticks of local DateTime.Now taken when the last task was cancelled.
	/// </summary>
	private long lastCancelTime;

	private string questEnemy;
	private string questCharm;

	public override void Initialize()
	{
		base.Initialize();
		questEnemy = string.Empty;
		questCharm = string.Empty;
		timer = UPDATE_TIMER;
		cancelTaskButton.onClick.AddListener(OnCancelQuestButton);
	}

	public void SetTask(HectorNPCState state)
	{
		// No active task, or an empty enemy, hides the whole container.
		if(!state.questStarted || string.IsNullOrEmpty(state.questEnemy))
		{
			TomUtils.SetActive(this, false);
			return;
		}
		questEnemy = state.questEnemy;
		BeastiaryState beastiaryState = m_dataController.playerData.beastiaryData.GetBestiaryState(state.questEnemy);
		if(beastiaryState == null)
		{
			TomUtils.SetActive(this, false);
			return;
		}
		// Progress counts from the defeat total at quest start: for example, start 10, end 15 and
		// 13 defeated give 3/5.
		int required = state.questCountEnding - state.questCountStarting;
		int current = beastiaryState.defeatedCount - state.questCountStarting;
		taskCounter.text = string.Format("{0}/{1}", current, required);
		if (current < required)
		{
			//not completed
			GDEBestiaryData data = new GDEBestiaryData(beastiaryState.id);
			taskDescription.text = string.Format("Defeat <color=#ED5E5E>{0} {1}</color> for the Hunter's Society Report.", required, BeastiaryData.GetEnemyPluralName(data.name));
			lastCancelTime = state.lastCancelTime;
			// Cancelling is allowed only once a full day has passed since the last cancel;
			// otherwise the lock message is shown and Update keeps checking.
			if (GetTimeRemaining(state.lastCancelTime) <= 0)
			{
				TomUtils.SetActive(cancelContainer, false);
				shouldUpdateTimer = false;
				cancelTaskButton.interactable = true;
			}
			else
			{
				//show container, item is still cancelled
				TomUtils.SetActive(cancelContainer, true);
				shouldUpdateTimer = true;
				cancelTaskButton.interactable = false;
			}
		}
		else
		{
			//completed
			GDEBestiaryData data = new GDEBestiaryData(beastiaryState.id);
			taskDescription.text = string.Format("SEE HECTOR TO COLLECT YOUR REWARD!\n<s>Defeat <color=#ED5E5E>{0} {1}</color>.",
				state.questCountEnding - state.questCountStarting, BeastiaryData.GetEnemyPluralName(data.name));
			// A finished task cannot be cancelled; the reward text replaces the cancel controls.
			TomUtils.SetActive(cancelTaskButton, false);
			TomUtils.SetActive(cancelContainer, false);
		}
	}

	public void SetTask(PaigeNPCState state)
	{
		if (!state.questStarted || string.IsNullOrEmpty(state.questCharm))
		{
			TomUtils.SetActive(this, false);
			return;
		}
		questCharm = state.questCharm;
		GDECharmData charmData = new GDECharmData(state.questCharm);
		taskDescription.text = string.Format("Show Paige the <color=#ED5E5E>{0}</color>.", charmData.name);

		lastCancelTime = state.lastCancelTime;
		if (GetTimeRemaining(state.lastCancelTime) <= 0)
		{
			TomUtils.SetActive(cancelContainer, false);
			shouldUpdateTimer = false;
			cancelTaskButton.interactable = true;
		}
		else
		{
			//show container, item is still cancelled
			TomUtils.SetActive(cancelContainer, true);
			shouldUpdateTimer = true;
			cancelTaskButton.interactable = false;
		}
	}

	public void Update()
	{
		if(shouldUpdateTimer)
		{
			timer += Time.deltaTime;
			if(timer >= UPDATE_TIMER)
			{
				timer = 0;
				long time = GetTimeRemaining(lastCancelTime);
				if (time <= 0)
				{
					cancelTaskButton.interactable = true;
					TomUtils.SetActive(cancelContainer, false);
					shouldUpdateTimer = false;
				}
				else
				{
					// Remaining time is under one day, so reading it as a DateTime gives hours and
					// minutes; 5 h 20 m left shows 05:20. The label only changes on these
					// once-a-minute checks.
					timerLabel.text = new System.DateTime(time).ToString("HH:mm");
				}
			}
		}
	}

	/// <summary>
	/// Remaining ticks = last cancel + 1 day - now, all in local time. For example, a cancel
	/// yesterday at 10:00 checked today at 09:00 leaves 1 hour; zero or less means unlocked.
	/// </summary>
	public long GetTimeRemaining(long time)
	{
		System.DateTime startTimer = new System.DateTime(time);
		System.DateTime endTimer = startTimer.AddDays(1);
		return (endTimer - System.DateTime.Now).Ticks;
	}

	private void OnCancelQuestButton()
	{
		GenericPopupChoice popup = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
		popup.setPopupInfo("CANCEL TASK", "WOULD YOU LIKE TO CANCEL THIS SIDE TASK?", false);
		popup.continueAction += OnTaskCanceled;
	}

	private void OnTaskCanceled()
	{
		// An enemy task is checked first; a charm task is cleared only when no enemy is recorded.
		if (!string.IsNullOrEmpty(questEnemy))
		{
			HectorNPCState state = m_dataController.playerData.npcData.hectorState;
			state.questEnemy = string.Empty;
			state.questStarted = false;
			state.lastCancelTime = System.DateTime.Now.Ticks;
			m_dataController.Save();
			// With questStarted now false, SetTask hides the container.
			SetTask(state);
		}
		else if(!string.IsNullOrEmpty(questCharm))
		{
			PaigeNPCState state = m_dataController.playerData.npcData.paigeState;
			state.questCharm = string.Empty;
			state.questStarted = false;
			state.lastCancelTime = System.DateTime.Now.Ticks;
			m_dataController.Save();
			SetTask(state);
		}
	}

}
