/*
 * Fills one leaderboard row from a PlayFab entry. Position is zero-based: 0 to 2 show a stamp, and
 * any other position shows position + 1 as a number, capped at "999,999+" from position 1,000,000.
 * The name falls back from display name to PlayFab id to "???", upper-cased. The stat value is
 * negated and read as milliseconds, then shown as hh:mm:ss when an hour or more, else mm:ss.ms.
 */
using PlayFab.ClientModels;
using System;
using TMPro;
using UnityEngine;

public class LeaderboardItem : MonoBehaviour
{
    public GameObject rank1Stamp;
    public GameObject rank2Stamp;
    public GameObject rank3Stamp;
    public TextMeshProUGUI rankNumber;
    public TextMeshProUGUI runTime;
    public TextMeshProUGUI username;

    public void SetLeaderboardEntry(PlayerLeaderboardEntry entry)
    {
        // Every stamp and the number are hidden first, so a reused row never keeps the previous
        // entry's rank marker.
        if (rank1Stamp)
        {
            rank1Stamp.SetActive(false);
        }
        if (rank2Stamp)
        {
            rank2Stamp.SetActive(false);
        }
        if (rank3Stamp)
        {
            rank3Stamp.SetActive(false);
        }
        if (rankNumber)
        {
            TomUtils.SetActive(rankNumber, false);
        }
        if (entry.Position == 0)
        {
            rank1Stamp.SetActive(true);
        }
        else if (entry.Position == 1)
        {
            rank2Stamp.SetActive(true);
        }
        else if (entry.Position == 2)
        {
            rank3Stamp.SetActive(true);
        }
        else
        {
            TomUtils.SetActive(rankNumber, true);
            // Position 3 shows "4"; N0 adds group separators, so 12344 shows "12,345".
            rankNumber.text = entry.Position >= 1000000 ? 
                "999,999+" : (entry.Position + 1).ToString("N0");
        }
        
        if (!string.IsNullOrEmpty(entry.DisplayName))
        {
            username.text = entry.DisplayName.ToUpper();
        }
        else if (!string.IsNullOrEmpty(entry.PlayFabId))
        {
            username.text = entry.PlayFabId.ToUpper();
        }
        else
        {
            username.text = "???";
        }
        // For a stat value of -83456 the span is 83,456 ms, so it shows "01:23.456"; milliseconds
        // are not zero-padded, so 45 ms shows as "45".
        TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, -entry.StatValue);
        if (timeSpan.Hours > 0)
        {
            runTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            runTime.text = string.Format("{0:D2}:{1:D2}.{2:N0}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }
    }
}
