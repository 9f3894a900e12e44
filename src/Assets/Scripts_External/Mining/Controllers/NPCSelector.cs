using Selectionator;

// One NPC in the draw of the NPCs met in the run's treasure rooms (GameSettings.NPC_*); all are equally likely.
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
