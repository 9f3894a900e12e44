using UnityEngine;

// A part the player wears (the bubble gum shield, the zappy taffy aura): spawned onto her sprite, it is drawn
// sortingOffset above her and moves to whichever layer she moves to.
public class PlayerAttachment : Entity
{
    public int m_sortingOffset = 1;

    public int sortingOffset
    {
        get { return m_sortingOffset; }
    }

    public void setToForeground()
    {
        setSortingLayer("UI");
    }

    public void setToMidground()
    {
        setSortingLayer("Default-Midground");
    }

    public void setToDefaultLayer()
    {
        setSortingLayer("Default");
    }
}
