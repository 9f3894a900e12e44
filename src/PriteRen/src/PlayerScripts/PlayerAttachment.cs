using UnityEngine;

/// <summary>
/// Base for entities attached to the player, with a sorting offset and helpers that move it between
/// named sorting layers.
/// </summary>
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
