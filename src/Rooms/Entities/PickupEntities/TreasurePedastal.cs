/*
 * Pedestal that owns a Treasure and a TreasureDoor, initializes both, and drives them together in
 * setTreasure, removeTreasure and vanish. When a grounded player with no pending input touches an
 * active pedestal, it picks the nearer of two standing spots and registers itself with the game
 * controller as the current pedestal. disable starts a one-second timer that update counts down.
 */
using UnityEngine;
using TMPro;

public class TreasurePedastal : Entity
{
    [Header("Treasure Properties")]
    [SerializeField]
    protected Treasure m_treasure;
    [SerializeField]
    protected Transform m_pedastal;
    [SerializeField]
    protected TreasureDoor m_treasureDoor;


    protected bool m_disabled;
    protected float m_disabledTimer;
    protected float m_disabledTime;

    public Transform m_playerPivotRight;
    public Transform m_playerPivotLeft;
    public Transform m_selectedPlayerPivot;

    public Treasure treasure { get { return m_treasure; } }
    public TreasureDoor treasureDoor { get { return m_treasureDoor; } }

    public override void initialize()
    {
        base.initialize();

        // The child treasure and door are initialized here.
        m_treasure.initialize();
        m_treasureDoor.initialize();

        m_animator.Play("idle");
    }

    public void setTreasure(GameDataEditor.GDETreasureData p_treasure)
    {
        // Reactivates the pedestal and shows the treasure, so the pedestal can be filled again
        // after removeTreasure.
        active = true;
        m_animator.Play("idle");
        m_treasure.gameObject.SetActive(true);
        m_treasure.setTreasure(p_treasure);
    }

    public void greyOut()
    {
        // Sets the "_EffectAmount" shader property to 1 on the treasure's material.
        m_treasure.spriteRenderer.material.SetFloat("_EffectAmount", 1.0f);
    }

    public void disable()
    {
        m_disabled = true;
        // The disabled state lasts 1 second and is cleared in update once m_disabledTimer reaches
        // that value.
        m_disabledTime = 1;
        m_disabledTimer = 0;
    }

    public void removeTreasure()
    {
        active = false;
        m_treasure.gameObject.SetActive(false);
    }

    public void vanish()
    {
        active = false;
        m_animator.Play("vanish");
        m_treasure.vanish();
        m_treasureDoor.vanish();        
    }

    public override void update(float p_deltaTime)
    {
        if(m_disabled)
        {
            m_disabledTimer += p_deltaTime;
            if(m_disabledTimer >= m_disabledTime)
            {
                m_disabled = false;
            }
        }
    }

    protected override void createShadow()
    {
        
    }

    public override void updateShadow(float p_deltaTime)
    {
    }

    public override void triggerEnter(Collider2D p_other)
    {
        if (!active)
        {
            return;
        }

        Player player = p_other.transform.GetComponentInParent<Player>();
        if (player != null)
        {
            if(player.character.Grounded && !player.IsInputPending)
            {
                float distanceRight = Vector2.Distance(player.position, m_playerPivotRight.position);
                float distanceLeft = Vector2.Distance(player.position, m_playerPivotLeft.position);

                // The nearer pivot wins, and a tie picks the left one. With distances of 1.2 to
                // the right and 2.0 to the left, the right pivot is chosen.
                if(distanceLeft > distanceRight)
                {
                    m_selectedPlayerPivot = m_playerPivotRight;
                }
                else
                {
                    m_selectedPlayerPivot = m_playerPivotLeft;
                }

                // m_selectedPlayerPivot is already set when the pedestal registers itself.
                m_gameController.setCurrentPedastal(this);
            }
        }
    }
}
