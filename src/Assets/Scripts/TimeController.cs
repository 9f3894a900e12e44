/*
 * Times speedruns with one Stopwatch that Update runs only while the game state is GAME_UPDATE or
 * GAME_TREASURE_THINK, and shows that time on the game HUD label. A run calls OnRunStart to zero
 * everything, then OnRoomStart for each room to note the elapsed time and fetch the label, then
 * OnRoomFinished to stop the clock and post times. Room time is elapsed time minus that snapshot;
 * the clear time is the whole elapsed time, recorded only when the finished room is one of the two
 * final boss rooms. Scores go to PlayFab statistics through UpdateLeaderboardDataPF, which drops
 * them for players not signed in, some game modes and invalid runs.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SocialPlatforms;
using GameDataEditor;
using EasyMobile;
using System.Diagnostics;
using DG.Tweening;
using PlayFab.ClientModels;
using PlayFab;
using UnityEngine;

public class TimeController : CnCController
{

    /// <summary>
    /// Taken from the GameHud view in OnRoomStart; null until then, and Update skips the label
    /// while it is null.
    /// </summary>
    TextMeshProUGUI m_timerLabel;
    /// <summary>
    /// Stopwatch elapsed time at the moment the current room started.
    /// </summary>
    private TimeSpan m_roomStartTime;
    private Stopwatch m_speedRunWatch;
    /// <summary>
    /// Set to the total elapsed time when a final room finishes; zeroed by OnRunStart.
    /// </summary>
    private TimeSpan m_clearTime;
    public TimeSpan clearTime
    {
        get { return m_clearTime; }
    }

    private long normalClearTime = 0;
    public long clearTimeAsLong
    {
        get
        {
            // Units depend on the platform: a clear time of 83.456 s reads 8345 centiseconds on
            // WebGL and 83456 milliseconds elsewhere.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                return (long)(clearTime.TotalSeconds * 100); // centiseconds for web
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return (long)(clearTime.TotalMilliseconds); // milliseconds for android
            }

            else
            {
                return (long)(clearTime.TotalMilliseconds); // milliseconds for standalone
            }
        }
    }

    /// <summary>
    /// Same units as clearTimeAsLong, measured from the current room's start.
    /// </summary>
    public long roomTimeAsLong
    {
        get
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                return (long)((m_speedRunWatch.Elapsed - m_roomStartTime).TotalSeconds * 100); // centiseconds for web
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return (long)((m_speedRunWatch.Elapsed - m_roomStartTime).TotalMilliseconds); // milliseconds for android
            }

            else
            {
                return (long)((m_speedRunWatch.Elapsed - m_roomStartTime).TotalMilliseconds); // milliseconds for standalone
            }
        }
    }

    List<StateDefinition> m_allowedStates;
    List<StateDefinition> m_invisibleStates;
    List<StateDefinition> m_showRoomTimeStates;
    bool m_showRoomTime;
    /// <summary>
    /// Seconds between switches of the post-boss display from room time to total time and back.
    /// </summary>
    float m_displaySwitchDelay;
    float m_displaySwitchTimer;
    public bool isLastRoom
    {
        get {
            // True for the two final boss rooms, which also trigger posting of the whole-run time.
            return m_gameController.gameState.GetCurrentBossRoom().Equals(GDEItemKeys.Room_EvilRoom) || m_gameController.gameState.GetCurrentBossRoom().Equals(GDEItemKeys.Room_ShudderShadeStudyCC);
        }
    }

    public override void Initialize ()
    {
        base.Initialize();
        m_displaySwitchDelay = 2f;
        m_displaySwitchTimer = 0f;
        m_showRoomTime = false;
        // Created here, so OnRunStart, OnRoomStart and the time properties need Initialize to have
        // run first.
        m_speedRunWatch = new Stopwatch();
        m_allowedStates = new List<StateDefinition>()
        {
            StateDefinition.GAME_UPDATE,
            StateDefinition.GAME_TREASURE_THINK
        };
        m_showRoomTimeStates = new List<StateDefinition>()
        {
            StateDefinition.GAME_BOSS_DEAD,
            StateDefinition.GAME_BOSS_DEAD_CC
        };
        // In these states the label is blanked, although the clock keeps running in
        // GAME_TREASURE_THINK.
        m_invisibleStates = new List<StateDefinition>()
        {
            StateDefinition.GAME_TREASURE_THINK
        };
    }

    public void OnRunStart()
    {
        m_displaySwitchDelay = 2f;
        m_displaySwitchTimer = 0f;
        m_clearTime = TimeSpan.Zero;
        m_showRoomTime = false;
        // Reset stops the watch and zeros it; Update starts it again once the state is allowed.
        m_speedRunWatch.Reset();
    }

    public void OnRoomStart()
    {
        // Snapshot of the run clock, so room time counts only from here.
        m_roomStartTime = m_speedRunWatch.Elapsed;
        m_timerLabel = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD).m_timerLabel;
        m_timerLabel.text = string.Empty;

    }

    public void OnRoomFinished()
    {
        // Stopped before reading, so the times posted below are fixed values; Update restarts it
        // in the next allowed state.
        m_speedRunWatch.Stop();

        List<LeaderboardData> leaderboards;

        if (isLastRoom)
        {
            m_clearTime = m_speedRunWatch.Elapsed;

            string roomName = m_gameController.gameState.GetCurrentBossRoom();

            if (roomName.Equals(GDEItemKeys.Room_EvilRoom))
            {
                // EvilRoom posts to the ALL_ROOMS boards, the other final room to ALL_ROOMS_CC.
                leaderboards = PlayerLeaderboardData.GetLeaderboardsByRoomName(PlayerLeaderboardData.ALL_ROOMS);
            }
            else
            {
                leaderboards = PlayerLeaderboardData.GetLeaderboardsByRoomName(PlayerLeaderboardData.ALL_ROOMS_CC);
            }

            if (leaderboards.Count <= 0)
            {
                DebugConsole.LogWarningFormat("Leaderboard for room {0} does not exist", m_gameController.gameState.GetCurrentBossRoom());
                // This early return also skips the per-room boards below.
                return;
            }

            for (int i = 0; i < leaderboards.Count; i++)
            {
                UpdateLeaderboardDataPF(leaderboards[i].name, (int)clearTime.TotalMilliseconds, true);
            }
        }

        leaderboards = PlayerLeaderboardData.GetLeaderboardsByRoomName(m_gameController.gameState.GetCurrentBossRoom());

        if (leaderboards.Count <= 0)
        {
            DebugConsole.LogWarningFormat("Leaderboard for room {0} does not exist", m_gameController.gameState.GetCurrentBossRoom());
            return;
        }
        // The int casts when posting hold up to about 24 days of milliseconds.
        double totalMilliseconds = (m_speedRunWatch.Elapsed - m_roomStartTime).TotalMilliseconds;

        // Always update Room Leaderboards
        for (int i = 0; i < leaderboards.Count; i++)
        {
            UpdateLeaderboardDataPF(leaderboards[i].name, (int)totalMilliseconds, true);
        }
        
    }


    // this takes care of the timer class
    public void Update()
    {
        if (m_allowedStates == null)
        {
            return;
        }

        // Every frame the stopwatch's running state follows the game state, which pauses timing
        // outside play.
        if (m_allowedStates.Contains(m_stateController.currentState))
        {
            if (m_speedRunWatch != null && !m_speedRunWatch.IsRunning)
            {
                m_speedRunWatch.Start();
            }
        }
        else
        {

            if (m_speedRunWatch != null && m_speedRunWatch.IsRunning)
            {
                m_speedRunWatch.Stop();
            }
        }

        // After a boss dies the label alternates every m_displaySwitchDelay seconds: total time
        // for 2 s, then room time for 2 s, and so on.
        if (m_showRoomTimeStates != null && m_showRoomTimeStates.Contains(m_stateController.currentState))
        {
            if (m_dataController.playerData.settings.displayTimer && m_timerLabel != null)
            {
                m_displaySwitchTimer += Time.deltaTime;
                if (m_displaySwitchTimer >= m_displaySwitchDelay)
                {
                    m_displaySwitchTimer = 0f;
                    m_showRoomTime = !m_showRoomTime;
                }

                if (m_showRoomTime)
                {
                    TimeSpan roomTime = m_speedRunWatch.Elapsed - m_roomStartTime;
                    DebugConsole.LogFormat("Elapsed = {0}", roomTime.TotalMilliseconds);
                    // Shows hours:minutes:seconds:milliseconds, so 1 min 5.042 s reads
                    // "00:01:05:042".
                    m_timerLabel.text = string.Format("Room Time:\n{0:D2}:{1:D2}:{2:D2}:{3:D3}",
                        roomTime.Hours,
                       roomTime.Minutes,
                      roomTime.Seconds,
                      roomTime.Milliseconds);
                }
                else
                {
                    DebugConsole.LogFormat("Elapsed = {0}", m_speedRunWatch.Elapsed.TotalMilliseconds);
                    m_timerLabel.text = string.Format("Time:\n{0:D2}:{1:D2}:{2:D2}:{3:D3}",
                        m_speedRunWatch.Elapsed.Hours,
                       m_speedRunWatch.Elapsed.Minutes,
                      m_speedRunWatch.Elapsed.Seconds,
                      m_speedRunWatch.Elapsed.Milliseconds);

                }
            }
        }

        // get data controller
        else if (m_dataController != null && m_dataController.playerData.settings.displayTimer
        && m_timerLabel != null
        && !m_invisibleStates.Contains(m_stateController.currentState))
        {

            // In other states the total time shows while the timer setting is on and the state is
            // not an invisible one; otherwise the next branch clears the label.
            m_timerLabel.text = string.Format("Time:\n{0:D2}:{1:D2}:{2:D2}:{3:D3}",
            m_speedRunWatch.Elapsed.Hours,
           m_speedRunWatch.Elapsed.Minutes,
          m_speedRunWatch.Elapsed.Seconds,
          m_speedRunWatch.Elapsed.Milliseconds);

        }
        else if (m_timerLabel != null)
        {
            m_timerLabel.text = string.Empty;
        }

        // Runs last, so for an invalid speedrun it replaces whatever was written above with a red
        // zeroed time; m_timerLabel is tested here through Unity's object-to-bool conversion.
        if (!m_gameController.gameState.speedRunValid && m_dataController.playerData.settings.displayTimer
            && !m_invisibleStates.Contains(m_stateController.currentState) && m_timerLabel)
        {
            m_timerLabel.text = "<color=#ED5E5E>Time:\n00:00:00:00</color>";
        }
    }


    public void UpdateLeaderboardMobile (string leaderboard, long time)
    {
        // this is a mobile leaderboard

        {
            if (Application.isMobilePlatform)
            {
                // Reports only on mobile platforms; elsewhere the call does nothing.
                GameServices.ReportScore(time, leaderboard);
            }
        }
    }

    public void UpdateLeaderboardDataPF (string leaderboard, int time, bool sendCompleteMessage = true)
    {


        // A score is sent only for a signed-in player, outside the BOSS_RUSH, SINGLE_BOSS and
        // SINGLE_ROOM modes, and only while speedRunValid holds.
        if (m_dataController.IsSignedIntoSolvavanAccount == false)
        {
            return;
        }

        // speedrun times on CC custom and the bossrush dont count.
        if (m_gameController.gameState.gameMode == GameMode.BOSS_RUSH || m_gameController.gameState.gameMode == GameMode.SINGLE_BOSS || m_gameController.gameState.gameMode == GameMode.SINGLE_ROOM)
        {
            return;
        }

        // speedrun times on CC custom and the bossrush dont count.
        if (m_gameController.gameState.speedRunValid == false)
        {
            return;
        }

        // The time is sent negated, so a shorter time is a larger statistic value: 83456 ms
        // becomes -83456. There is no success callback; failures go to the handler below.
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
        {
            // request.Statistics is a list, so multiple StatisticUpdate objects can be defined if required.
            Statistics = new List<StatisticUpdate> {
            new StatisticUpdate { StatisticName = leaderboard, Value = -time },
        }
        },
        null,
        OnPlayerFailedToUpdateLeaderboard);
    }

    private void OnPlayerFailedToUpdateLeaderboard(PlayFabError p_error)
    {
        // Only logs the error report; the score is not sent again.
        DebugConsole.LogWarning(p_error.GenerateErrorReport());
    }

}
