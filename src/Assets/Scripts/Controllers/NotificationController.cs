/*
 * Schedules local notifications for daily challenges and the launch sale. setupNotifications asks
 * the player to opt in, showing the popup on every third call. Accepting initializes the plugin
 * and schedules both notifications. After opt-in, startNotificationCycle fetches pending
 * notifications. Asynchronously it cancels those due within four hours and schedules a daily
 * challenge notification unless one is still pending. The m_prepareDailyChallengeNotification flag
 * carries that decision between the loop and the scheduling step.
 */
using UnityEngine;
using System.Collections.Generic;
using EasyMobile;
using System;

public class NotificationController : CnCController {

	/// <summary>
	/// Measured in whole hours: a pending notification with fewer than this many hours left is
	/// cancelled.
	/// </summary>
	public const int MAX_TIME_AFTER_OPEN_CAN_BE_NOTIFIED = 4;
	/// <summary>
	/// Six hours in ticks. The launch sale reminder fires this long before the sale ends.
	/// </summary>
	public const long MIN_TIME_SALE_LEFT_TO_NOTIFY = 6 * TimeSpan.TicksPerHour;

	public const string CHALLENGE_TYPE = "CHALLENGE_TYPE";
	public const string DAILY_CHALLENGE_NOTIFICATION_KEY = "DAILY_CHALLENGE";
	public const string LAUNCH_SALE_KEY = "LAUNCH_SALE";

	/// <summary>
	/// Set to true before scanning pending notifications, and cleared when a daily challenge
	/// notification still has enough time left.
	/// </summary>
	private bool m_prepareDailyChallengeNotification;


	private string[] DAILY_CHALLENGE_TITLES = new string[] {
		"Delicious New Challenges",
		"New Daily Challenges Available"
	};

	private string[] DAILY_CHALLENGE_BODYS = new string[] {
		"We just took some fresh new challenges out of the oven! 🍪",
		"These new challenges sure are sugary! 🍡",
		"Can you complete all the daily challenges today? 🍫",
		"We donut want you to miss out on these challenges today! 🍩"
	};

	private GenericPopupChoice m_optInNotificationsPopup;

	public NotificationController(){
	}

	/// <summary>
	/// The plugin is initialized only for players who already opted in. New players are initialized
	/// in acceptedOptInNotifications instead.
	/// </summary>
	public override void Initialize(){
		base.Initialize ();
		if (m_dataController.playerData.initialNotificationOptInGiven) {
			Notifications.Init ();
		}
	}

	//Step 1 of setting up notifications

	public void startNotificationCycle(){
		m_prepareDailyChallengeNotification = true;
		Notifications.GetPendingLocalNotifications (OnPendingNotificationsRecieved);
	}

	/// <summary>
	/// Every pending request must carry a CHALLENGE_TYPE entry in its user info. Launch sale
	/// notifications are skipped entirely, so they are never cancelled here.
	/// </summary>
	private void OnPendingNotificationsRecieved ( NotificationRequest[] pendingRequests )
	{
		m_prepareDailyChallengeNotification = true;

		for (int i = 0; i < pendingRequests.Length; ++i) {
			NotificationRequest vRequest = pendingRequests [i];
			string key = vRequest.content.userInfo [CHALLENGE_TYPE].ToString();
			bool isLaunchSaleKey = key.Equals (LAUNCH_SALE_KEY);
			if (isLaunchSaleKey) {
				continue;
			}

			bool isDailyChallenge = key.Equals (DAILY_CHALLENGE_NOTIFICATION_KEY);

			// The cast truncates toward zero, so 3.9 hours left becomes 3 and is cancelled. A
			// trigger time already in the past is also cancelled.
			int delta = (int)(vRequest.nextTriggerDate - DateTime.Now).TotalHours;
			if (delta < MAX_TIME_AFTER_OPEN_CAN_BE_NOTIFIED) {
				Notifications.CancelPendingLocalNotification (vRequest.id);

			} else if (isDailyChallenge) {
				// A daily challenge notification still at least four hours away is kept, and no
				// duplicate is scheduled.
				m_prepareDailyChallengeNotification = false;
			}
		}

		if (m_prepareDailyChallengeNotification) {
			prepareDailyChallengeNotification ();
		}
	}

	//Step 2 of notification seup
	private void prepareDailyChallengeNotification(){
		// The title and body are picked independently at random, because integer Random.Range
		// excludes the array length.
		NotificationContent vContent = new NotificationContent();
		vContent.title = DAILY_CHALLENGE_TITLES [UnityEngine.Random.Range (0, DAILY_CHALLENGE_TITLES.Length)];
		vContent.body = DAILY_CHALLENGE_BODYS [UnityEngine.Random.Range (0, DAILY_CHALLENGE_BODYS.Length)];
		vContent.userInfo = new Dictionary<string, object> ();
		vContent.userInfo.Add (CHALLENGE_TYPE,DAILY_CHALLENGE_NOTIFICATION_KEY);

		// The notification fires at 11:00 local time on the next calendar day. Called at 23:30, it
		// fires 11.5 hours later.
		DateTime tomorrow = DateTime.Now.AddDays (1);
		DateTime fireTime = new DateTime (tomorrow.Year, tomorrow.Month, tomorrow.Day, 11, 0, 0);

		Notifications.ScheduleLocalNotification (fireTime, vContent);
	}

	private void prepareLaunchSaleNotification(){
		LaunchSaleData saleData = m_dataController.playerData.launchSaleData;
		// Nothing is scheduled once the sale has been bought or disabled, which IAPController does
		// for both ads-free packs.
		if (!saleData.purchased && !saleData.disabled) {
			// The stored timeLeft is an end moment in ticks, so subtracting now gives the time
			// remaining. The reminder is skipped when less than six hours remain.
			long timeLeft = saleData.timeLeft - DateTime.Now.Ticks;
			if (timeLeft >= MIN_TIME_SALE_LEFT_TO_NOTIFY) {
				NotificationContent vContent = new NotificationContent ();
				vContent.title = "Launch Sale Ending!";
				vContent.body = "Login now to get 50% off!";
				vContent.userInfo = new Dictionary<string, object> ();
				vContent.userInfo.Add (CHALLENGE_TYPE, LAUNCH_SALE_KEY);

				// The two references to now cancel out, so the fire time is the sale's end minus
				// six hours. For a sale ending at 20:00, the reminder fires at 14:00.
				DateTime fireTime = new DateTime (DateTime.Now.Ticks + (saleData.timeLeft-MIN_TIME_SALE_LEFT_TO_NOTIFY - DateTime.Now.Ticks));
				Notifications.ScheduleLocalNotification (fireTime, vContent); 
			}
		}
	}

	//Notifications Step 0
	public void setupNotifications(){
		// While the player has not opted in, each call counts down. At 0 the popup opens and the
		// counter resets to 2, so the popup shows on the first, fourth, seventh call, and so on.
		if (!m_dataController.playerData.initialNotificationOptInGiven) {
			if (m_dataController.playerData.nextTimeAskForNotificationPopup > 0) {
				m_dataController.playerData.nextTimeAskForNotificationPopup--;
			} else {
				m_dataController.playerData.nextTimeAskForNotificationPopup = 2;
				m_optInNotificationsPopup = m_viewController.open<GenericPopupChoice> (ViewDefinition.GENERIC_POPUP_CHOICE);
				m_optInNotificationsPopup.setPopupInfo ("EVENT NOTIFICATIONS", "Get notified when daily challenges and spooky events are available to play!", false);
				// Both popup handlers are attached here and removed by whichever one runs, so a
				// later popup does not trigger old handlers.
				m_optInNotificationsPopup.closeAction += refuseOptInNotifications;
				m_optInNotificationsPopup.continueAction += acceptedOptInNotifications;
			}
		}
	}

	private void refuseOptInNotifications(){
		m_optInNotificationsPopup.closeAction -= refuseOptInNotifications;
		m_optInNotificationsPopup.continueAction -= acceptedOptInNotifications;
	}

	/// <summary>
	/// The opt-in is recorded and both notifications are scheduled right away, followed by a save
	/// so the choice persists.
	/// </summary>
	private void acceptedOptInNotifications(){
		Notifications.Init ();
		m_optInNotificationsPopup.closeAction -= refuseOptInNotifications;
		m_optInNotificationsPopup.continueAction -= acceptedOptInNotifications;
		m_dataController.playerData.initialNotificationOptInGiven = true;
		prepareDailyChallengeNotification ();
		prepareLaunchSaleNotification ();
		m_dataController.Save ();
	}
}
