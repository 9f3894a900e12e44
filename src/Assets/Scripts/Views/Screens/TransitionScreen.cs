/*
 * Runs the between-rooms transition screen. initialize gathers the map's room notches in child
 * order and shows a random hint. open puts the player into a running pose on the current room's
 * floor and starts a coroutine. The coroutine marks the cleared rooms, animates the current notch,
 * moves the cursor to the next notch and selects it. After a final wait it sets finished, which
 * callers can poll to learn that the transition is over.
 */
using DG.Tweening;

using TMPro;

using UnityEngine;

public class TransitionScreen : CnCView
{
    // Editor
    public RectTransform m_roomNotchContainer;
    public RectTransform m_molliCursor;
    public RectTransform m_playerLight;
    public RoomTitleBehaviour m_roomTitle;
    public TextMeshProUGUI m_hintLabel;

    // Private
    private MapRoomNotch[] m_roomNotches;
    /// <summary>
    /// The notch of the room just cleared; the coroutine waits on its finished flag.
    /// </summary>
    private MapRoomNotch m_currentNotch;
    /// <summary>
    /// The notch of the next room; the cursor moves here and it is marked SELECTED.
    /// </summary>
    private MapRoomNotch m_lastNotch;

    private bool m_finished;

    public bool finished { get { return m_finished; } }

    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);

        m_finished = false;

        // Setup room notch references
        m_roomNotches = new MapRoomNotch[m_roomNotchContainer.childCount];
        // Notches are indexed in child order, and every child of the container must carry a
        // MapRoomNotch.
        for (int i = 0; i < m_roomNotchContainer.childCount; ++i)
        {
            MapRoomNotch roomNotch = m_roomNotchContainer.GetChild(i).GetComponent<MapRoomNotch>();
            roomNotch.Initialize();
            m_roomNotches[i] = roomNotch;
        }

        //set Hint
        GameDataEditor.GDEHintData randHint = GameDataEditor.GDEDataManager.GetRandom<GameDataEditor.GDEHintData>();
        m_hintLabel.text = string.Format("<color=white>-HINT-</color>\n{0}", randHint.hint);
    }

    public override void open()
    {
        m_transitionController.deactivateOverlay();

        m_finished = false;

        Player player = m_gameController.player;
        player.cancelInvincibility();

        player.facingDireciton = 1;
        player.animator.Play("run");
        player.setToForeground(false);

        Vector2 past_spawn = new Vector2(0f, m_gameController.currentRoom.getFloorYPos(Player.SpawnDirection.Back));
        Vector2 future_spawn = new Vector2(0f, m_gameController.currentRoom.getFloorYPos(Player.SpawnDirection.Front));
        // On the m_iPhoneX layout the player is placed on the front floor height; otherwise on the
        // back one, always at x = 0.
        player.position = m_iPhoneX ? future_spawn : past_spawn;

        // The light is moved to the player's centre converted from world space to the canvas.
        m_playerLight.position = TomUtils.WorldToUISpace(m_viewController.canvas, player.center);
        StartCoroutine(transitionAnimation());
    }

    // Private Functions
    private System.Collections.IEnumerator transitionAnimation()
    {
        // Counts above six are brought back into the six-notch map once: 8 rooms cleared gives 2,
        // so notch 0 is marked complete, notch 1 is current and notch 2 is next.
        int normalRooms = m_gameController.gameState.totalRoomsCleared;

        if (normalRooms >= 6)
            normalRooms -= 6;

        //look through all of the rooms
        for (int i = 0; i < normalRooms - 1; i++)
        {
            MapRoomNotch notch = m_roomNotches[i];

            notch.setState(MapRoomNotch.State.COMPLETE);
        }

        //make the current room the room we're currently on
        int i_current = normalRooms - 1;

        // With 0 or 1 rooms cleared, i_current is clamped to the first notch.
        if (i_current < 0)
        {
            i_current = 0;
        }
        m_currentNotch = m_roomNotches[i_current];
        m_currentNotch.animateComplete();

        // Animate Molli above room Notch
        m_roomTitle.setRoomTitle(i_current);
        // The cursor sits 22 units below the notch it points at.
        m_molliCursor.anchoredPosition = m_currentNotch.getRect().anchoredPosition + new Vector2(0f, -22f);
        while (!m_currentNotch.finished) yield return null;

        // Update title to new room
        m_roomTitle.animateRoomTitle(i_current + 1);

        m_lastNotch = m_roomNotches[i_current + 1];

        //animate the Molli cursor over to the new room
        float molliMoveDuration = 1f;
        m_molliCursor.DOAnchorPos(m_lastNotch.getRect().anchoredPosition + new Vector2(0f, -22f), molliMoveDuration).SetEase(Ease.OutBack);
        // With the one-second move the wait is zero seconds, so the next notch becomes SELECTED
        // while the cursor is still sliding.
        yield return new WaitForSeconds(molliMoveDuration - 1);

        m_lastNotch.setState(MapRoomNotch.State.SELECTED);
        // The screen holds for five more seconds before reporting that it has finished.
        yield return new WaitForSeconds(5);


        m_finished = true;
    }
}
