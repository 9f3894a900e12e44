/*
 * Pairs an NPC name with a settable selection weight, which is 1 by default.
 */
using Selectionator;

public class NPCSelector : ISelectable
{
  public string npc;

  float m_weight = 1f;

  public float SelectionWeight
  {
    get { return m_weight; }
    set { m_weight = value; }
  }
}
