/*
 * Lets the player step through the configured room order, leaving out the treasure room, and sets
 * the game controller's starting room to the entry shown. open builds two parallel lists, the
 * rooms and the boss named by each room's prefab, so a single index selects both. The index is
 * kept per game mode: single-room mode shows the room name and saves currentLevelIndex, and any
 * other mode shows the boss name and saves currentBossIndex. The play and back buttons only raise
 * events for the owner to handle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameDataEditor;

public class LevelSelectMenu : CnCView
{
    public event Action playAction = () => { };
    public event Action backAction = () => { };
    public Button m_playButton;
    public Button m_backButton;

    public Button m_cycleRightButton;
    public Button m_cycleLeftButton;

    public RectTransform m_banner;
    public Image m_bannerImage;
    public TextMeshProUGUI m_bannerLabel;

    /// <summary>
    /// Indexes both m_rooms and m_bosses; the arrow visibility in refresh keeps it between 0 and
    /// Count - 1.
    /// </summary>
    protected int m_currentIndex;
    protected List<GDERoomData> m_rooms;
    protected List<GDEBestiaryData> m_bosses;

    public override void open()
    {
        m_rooms = new List<GDERoomData>();
        m_bosses = new List<GDEBestiaryData>();

        for (int i = 0; i < GameSettings.roomOrder.Count; i++)
        {
            // Skipping the treasure room shifts later indices; a room order of A, TreasureRoom, B
            // gives a list of A and B, where index 1 is B.
            if (GameSettings.roomOrder[i].Equals(GDEItemKeys.Room_TreasureRoom) == false)
            {
                GDERoomData room = new GDERoomData(GameSettings.roomOrder[i]);
                m_rooms.Add(room);
                // The prefab is loaded only to read the boss name from its NormalRoom component.
                GameObject roomPrefab = TalvenorUtils.ToPrefab(string.Format("Prefabs/Rooms/{0}", room.Key));
                NormalRoom roomView = roomPrefab.GetComponent<NormalRoom>();
                GDEBestiaryData bossData = new GDEBestiaryData(roomView.m_bossName);
                m_bosses.Add(bossData);
            }
        }

        // The saved index is used as is; refresh indexes m_rooms with it straight away.
        m_currentIndex = (m_gameController.m_gameMode == GameMode.SINGLE_ROOM) ? m_dataController.playerData.levelSelectMenuData.currentLevelIndex : m_dataController.playerData.levelSelectMenuData.currentBossIndex;
        refresh();
        m_playButton.onClick.AddListener(OnPlayButton);
        m_backButton.onClick.AddListener(OnBackButton);

        m_cycleRightButton.onClick.AddListener(OnCycleRight);
        m_cycleLeftButton.onClick.AddListener(OnCycleLeft);
    }

    /// <summary>
    /// open adds the four listeners each time it runs, so call this before the next open or each
    /// click runs its handler twice.
    /// </summary>
    public void removeListeners()
    {
        m_playButton.onClick.RemoveListener(OnPlayButton);
        m_backButton.onClick.RemoveListener(OnBackButton);

        m_cycleRightButton.onClick.RemoveListener(OnCycleRight);
        m_cycleLeftButton.onClick.RemoveListener(OnCycleLeft);
    }

    private void refresh()
    {
        // Set on every refresh, so the room shown when play is pressed is the room that starts.
        m_gameController.m_startingRoomName = m_rooms[m_currentIndex].Key;
        m_bannerImage.sprite = ResourceManager.GetIcon(m_rooms[m_currentIndex].banner);
        m_bannerLabel.text = (m_gameController.m_gameMode == GameMode.SINGLE_ROOM) ? m_rooms[m_currentIndex].name.ToUpper() : m_bosses[m_currentIndex].name.ToUpper();
        if (m_gameController.m_gameMode == GameMode.SINGLE_ROOM)
        {
            m_dataController.playerData.levelSelectMenuData.currentLevelIndex = m_currentIndex;
        }
        else
        {
            m_dataController.playerData.levelSelectMenuData.currentBossIndex = m_currentIndex;
        }

        // With 3 rooms and the index at 2, only the left arrow shows; at index 0, only the right
        // arrow shows.
        m_cycleRightButton.gameObject.SetActive(m_currentIndex < m_rooms.Count - 1);
        m_cycleLeftButton.gameObject.SetActive(m_currentIndex > 0);

        // Saves on every step through the list, not only when play is pressed.
        m_dataController.Save();
    }

    private void OnCycleRight()
    {
        m_currentIndex++;
        refresh();
    }

    private void OnCycleLeft()
    {
        m_currentIndex--;
        refresh();
    }

    private void OnPlayButton()
    {
        playAction();
    }

    private void OnBackButton()
    {
        backAction();
    }
}
