/*
 * Base class for collectible drops: it stores the drop's game data, moves it in one of several
 * modes, removes it after a timeout and spawns the pickup effect when it is collected. A drop
 * either rests after a short hop (startIdle), is launched through its PhysicsBody2D (jump), is
 * pushed toward the player by forces (startMoveToPlayer), or slides straight to the player
 * (instantToPlayer). When the run's magnetAttractDistance is positive, startIdle, both jump
 * overloads and startMoveToPlayer switch to the slide; the Vector2 jump does so only when
 * canMoveInstantly is true. update drives every mode each frame, and subclasses decide in
 * triggerEnter what collecting does, mostly gated by m_collidable.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;

public class PickupEntity : Entity
{
    /// <summary>
    /// Seconds after which an uncollected drop is destroyed. Flickering starts at
    /// START_FLICKER_TIME, so the drop flickers for its last 5 seconds.
    /// </summary>
    public const float PHASE_OUT_TIME = 8f;
    public const float START_FLICKER_TIME = 3f;

    public bool affectedByHopscotch;

    protected GameDataEditor.GDEPickupData m_pickupData;
    protected GameDataEditor.GDEFlashlightData flashlightData;
    protected GameDataEditor.GDECharmData charmData;
    protected Rigidbody2D m_body;
    protected Collider2D m_collider;
    protected float m_floatHeight;
    protected float m_floatSpeed;

    protected float m_delta;

    protected Vector2 m_originPosition;
    protected bool m_floats;
    protected bool m_collidable;

    [HideInInspector]
    public bool canPhaseOut;
    protected float m_phaseOutTimer;
    protected bool m_flicker;

    protected float m_speed;
    protected bool m_startMoving;
    protected bool m_moveInstant;
    protected PhysicsBody2D body;

    /// <summary>
    /// Subclasses return false to keep the physics body running and skip the magnet slide.
    /// </summary>
    public virtual bool canMoveInstantly { get { return true; } }
    public override EntityType EntityType
    {
        get { return EntityType.PICKUP; }
    }

    public override void initialize()
    {
        base.initialize();

        m_floats = false;
        m_collidable = true;
        m_flicker = false;
        m_phaseOutTimer = 0f;
        m_body = GetComponent<Rigidbody2D>();
        m_collider = GetComponent<Collider2D>();

        if (m_animator)
        {
            m_animator.Play("idle");
        }

        m_renderer.enabled = true;
        transform.localScale = Vector3.one;

        m_overrideUpdate = false;
        m_startMoving = false;
        canPhaseOut = true;

        body = GetComponent<PhysicsBody2D>();
        if (body)
        {
            body.active = true;
        }

        // Keeps the sorting order at 1 or above.
        if (sortingOrder <= 0)
        {
            sortingOrder = 1;
        }
    }

    public override List<EntityPrefabDependency> GetPrefabDependencies()
    {
        // Declares the "PickupEffect" prefab that spawnPickupEffect spawns.
        return new List<EntityPrefabDependency>(new EntityPrefabDependency[] { new EntityPrefabDependency("PickupEffect", 20) });
    }

    public virtual void startIdle()
    {
        // With the magnet active, the hop is skipped and the drop slides to the player.
        if(m_gameController.gameState.magnetAttractDistance > 0)
        {
            instantToPlayer();
            return;
        }

        // A kinematic body with m_collidable false means the drop can't be collected and isn't
        // affected by gravity during the hop.
        m_body.bodyType = RigidbodyType2D.Kinematic;
        m_collidable = false;
        m_floats = false;

        // The float origin sits on the room floor below the drop.
        m_originPosition = new Vector2(position.x, m_gameController.currentRoom.getFloorYPos(getFloor()));
        m_floatHeight = 0.05f;
        m_floatSpeed = 3;
        m_delta = 0;

        // One linear hop in place, 1 unit high, over 0.5 s. OnAfterJump then turns on floating and
        // collection.
        transform.DOJump(position, 1f, 1, 0.5f).OnComplete(OnAfterJump).SetEase(Ease.Linear);
    }

    public virtual void jump(float force)
    {
        // This overload switches to the slide even for drops whose canMoveInstantly is false.
        if (m_gameController.gameState.magnetAttractDistance > 0)
        {
            instantToPlayer();
            return;
        }

        // Unlike startIdle, a launched drop can be collected at once.
        m_collidable = true;
        body.SetVelocity(Vector2.up * force);
    }

    public virtual void jump(Vector2 force, bool overrideUpdate = false)
    {
        if (m_gameController.gameState.magnetAttractDistance > 0 && canMoveInstantly)
        {
            instantToPlayer();
            return;
        }

        m_collidable = true;
        // m_overrideUpdate is set true here only when the caller asks for it.
        m_overrideUpdate = overrideUpdate;

        body.SetVelocity(force);
    }

    void OnAfterJump()
    {
        m_floats = true;
        m_collidable = true;
    }

    public override void update(float p_deltaTime)
    {
        if (!active)
        {
            return;
        }

        // Nothing moves or times out, and base.update does not run, until a player exists.
        if (m_player == null)
        {
            return;
        }

        base.update(p_deltaTime);

        if (body)
        {
            // The physics body is stepped unless the instant slide has taken over. Landing on the
            // ground sets m_floats to the opposite of overrideUpdate.
            if (!m_moveInstant || !canMoveInstantly)
            {
                body.update();
                if (body.Controller.collisionInfo.below)
                {
                    m_floats = !overrideUpdate;
                }
            }
        }

        if (m_floats)
        {
            // The sine float applies only to drops without a PhysicsBody2D. The height
            // (sin(m_delta)+1)*m_floatHeight runs from 0 to 0.1 above the floor origin with the
            // startIdle values, and m_delta grows by 3 per second, so one cycle takes about 2.1 s.
            if (!body)
            {
                m_delta += p_deltaTime * m_floatSpeed;
                position = m_originPosition + new Vector2(0.0f, (Mathf.Sin(m_delta) + 1) * m_floatHeight);
            }
        }

        if (canPhaseOut)
        {
            // Objects named "SmallSoul" never time out.
            if (!name.Equals("SmallSoul"))
            {
                m_phaseOutTimer += p_deltaTime;
                if (m_phaseOutTimer >= PHASE_OUT_TIME)
                {
                    //phases out and destroy this pickup
                    m_flicker = false;
                    // Visibility and the shadow are restored before destroy, because flickering
                    // may have left them hidden.
                    m_renderer.enabled = true;

                    m_floats = false;
                    if (m_shadow)
                    {
                        m_shadow.gameObject.SetActive(true);
                    }

                    destroy();
                }
                else if (m_phaseOutTimer >= START_FLICKER_TIME)
                {
                    //flicker state
                    m_flicker = true;
                }
            }
        }

        if (m_flicker)
        {
            // The drop is hidden on three frames out of every four and shown when frameCount is a
            // multiple of 4.
            if (GameTime.frameCount % 4 > 0)
            {
                m_renderer.enabled = false;
                if (m_shadow)
                {
                    m_shadow.gameObject.SetActive(false);
                }
            }
            else
            {
                m_renderer.enabled = true;
                if (m_shadow)
                {
                    m_shadow.gameObject.SetActive(true);
                }
            }
        }

        if (m_startMoving)
        {
            // Force-based chase started by startMoveToPlayer.
            updateMoveToPlayerState();
        }

        if (m_moveInstant && canMoveInstantly)
        {
            if (m_player == null) return;

            // When the player's Hopscotch is active and charging, drops marked affectedByHopscotch
            // head for the Hopscotch instead of the player.
            if (affectedByHopscotch
                    && m_player.Hopscotch != null
                    && m_player.Hopscotch.isActive()
                    && m_player.Hopscotch.currentState.Equals(Hopscotch.State.CHARGING))
            {
                position = Vector2.MoveTowards(position, m_player.Hopscotch.position, m_speed * GameTime.delta);
            }
            else
            {
                // Moves at most m_speed per unit of GameTime.delta (2 after instantToPlayer) and
                // never overshoots the target.
                position = Vector2.MoveTowards(position, m_player.position, m_speed * GameTime.delta);
            }
        }
    }

    protected virtual void updateMoveToPlayerState()
    {
        if (!m_body) return;

        Vector2 move;

        if (affectedByHopscotch
            && m_player.Hopscotch != null
            && m_player.Hopscotch.isActive()
            && m_player.Hopscotch.currentState.Equals(Hopscotch.State.CHARGING))
        {
            move = (m_player.Hopscotch.position - position).normalized;
            // Applies a steady force of m_speed toward the target. With a target 3 to the right
            // and 4 up, the direction is (0.6, 0.8) and the force is (6, 8) at speed 10.
            m_body.AddForce(move * m_speed, ForceMode2D.Force);
        }
        else
        {
            move = (m_player.position - position).normalized;
            m_body.AddForce(move * m_speed, ForceMode2D.Force);
        }
    }

    /// <summary>
    /// Each overload fills its own field, and only m_pickupData is returned by getPickupData.
    /// </summary>
    public virtual void setPickupData(GameDataEditor.GDEPickupData p_pickupData)
    {
        m_pickupData = p_pickupData;
    }

    public virtual void setPickupData(GameDataEditor.GDEFlashlightData p_flashlightData)
    {
        flashlightData = p_flashlightData;
    }

    public virtual void setPickupData(GameDataEditor.GDECharmData p_charmData)
    {
        charmData = p_charmData;
    }

    public virtual GameDataEditor.GDEPickupData getPickupData()
    {
        return m_pickupData;
    }

    public virtual void instantToPlayer()
    {
        // Kinematic with zero gravity, so physics no longer moves the drop; update then slides it
        // with MoveTowards.
        m_body.bodyType = RigidbodyType2D.Kinematic;
        m_body.gravityScale = 0.0f;

        m_overrideUpdate = true;
        // Clearing m_startMoving stops any force chase already under way.
        m_startMoving = false;
        m_moveInstant = true;
        m_speed = 2f;
    }

    public virtual void startMoveToPlayer(Vector2 p_startingForce, bool p_overrideUpdate = false)
    {
        if (m_gameController.gameState.magnetAttractDistance > 0)
        {
            instantToPlayer();
            return;
        }

        if (!m_body)
        {
            return;
        }

        // Dynamic so that forces apply, with gravity off so only the chase force steers the drop.
        // The impulse gives the first push, and update keeps adding force every frame.
        m_body.bodyType = RigidbodyType2D.Dynamic;
        m_body.gravityScale = 0.0f;

        //apply an impulse force on start
        m_body.AddForce(p_startingForce, ForceMode2D.Impulse);

        m_overrideUpdate = true;
        m_startMoving = true;
        m_speed = 10f;
    }

    public virtual void spawnPickupEffect()
    {
        Transform effectObj = m_gameController.currentRoom.Spawn("PickupEffect");
        // Placed at the renderer's position, which can differ from the entity's position when the
        // sprite is offset.
        effectObj.position = m_renderer.transform.position;
    }
}
