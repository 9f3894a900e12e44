/*
 * Shows one saved account as a row with its name and level, the local time and the long date it
 * was last played. It also has a select button that starts hidden. setPlayerData stores the data
 * and redraws the row. Pressing the button hides the button again and raises Selected with this
 * row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NaughtyAttributes;
using System;

public class SolvavanAccountView : ViewComponent
{
    #region Variables

    [BoxGroup("EXTERNAL")] public TextMeshProUGUI m_username = null;
    [BoxGroup("EXTERNAL")] public TextMeshProUGUI m_timeOfDay = null;
    [BoxGroup("EXTERNAL")] public TextMeshProUGUI m_lastPlayed = null;
    [BoxGroup("EXTERNAL")] public Button m_button = null;

    public event Action<SolvavanAccountView> Selected = delegate { };

    private PlayerData m_playerData = null;

    #endregion

    // ------
    // SETUPS
    // ------

    public PlayerData playerData { get { return m_playerData; } }

    public override void Initialize()
    {
        base.Initialize();
        m_button.onClick.AddListener(OnSelected);
        // The select button stays hidden until a caller turns it on with
        // setSelectButtonActive(true).
        setSelectButtonActive(false);
    }

    public void setSelectButtonActive(bool p_active)
    {
        TomUtils.SetActive(m_button, p_active);
    }

    // ---------
    // BEHAVIORS
    // ---------

    public void setPlayerData(PlayerData p_playerData)
    {
        m_playerData = p_playerData;
        updateView();
    }

    /// <summary>
    /// Reads m_playerData, so setPlayerData must have run first. An empty or null username is shown
    /// as "NO USERNAME".
    /// </summary>
    public void updateView ()
    {
        m_username.text = string.Format("{0} LVL {1}",
        string.IsNullOrEmpty(m_playerData.solvavanAccountData.username) ? "NO USERNAME" : m_playerData.solvavanAccountData.username,
        m_playerData.levelData.level
        );

        // The timestamp is read as DateTime ticks. ToLocalTime treats the resulting Unspecified
        // kind as UTC and converts it to the device's local time.
        DateTime DateTime_LocalTime = new DateTime(m_playerData.timestamp).ToLocalTime();
        m_timeOfDay.text = DateTime_LocalTime.ToString("t");
        m_lastPlayed.text = string.Format("<color=#8DCBE7>LAST PLAYED:</color>\n{0}", DateTime_LocalTime.ToString("D"));
    }

    private void OnSelected()
    {
        // The button is hidden before the event is raised, so the same row cannot be selected
        // twice in a row.
        setSelectButtonActive(false);
        Selected(this);
    }
}
