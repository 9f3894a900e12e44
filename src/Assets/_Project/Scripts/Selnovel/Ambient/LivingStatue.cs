/*
 * A statue entity that is invisible until wake fades it in. shoot makes it shake in place, then
 * plays a shoot animation that fires a bullet at the player and returns to idle. sleep schedules a
 * delayed deactivation that fades it out, turns off its light and explodes its surviving bullets.
 * While m_shooting is set, the sleep countdown is not processed, so a sleep requested during the
 * shoot animation only takes effect after that animation finishes. The shake is timed with
 * Time.deltaTime, while the sleep countdown uses the update's p_deltaTime.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LivingStatue : Entity
{
    public const float SLEEP_DELAY = 1.0f;
    public const float SHAKE_TIMES = 16;
    public const float SHAKE_DELAY = 0.06f;

    public GameObject m_lightSource;
    public Bullet m_bullet;

    private float m_sleepTimer;
    private bool m_wantsSleep;
    private bool m_shooting;
    private Vector2 originPosition;
    private bool shaking;
    private float shakeTimer;
    private int shakeCount;
    private int shakeDir;
    private List<Bullet> m_bullets;

    public override void initialize()
    {
        base.initialize();
        originPosition = position;
        m_sleepTimer = SLEEP_DELAY;
        m_renderer.enabled = false;
        m_bullets = new List<Bullet>();
        // A statue right of centre gets scaleX -1, and one at or left of centre gets 1.
        scaleX = position.x > 0 ? -1 : 1;
    }

    /// <summary>
    /// The override is empty, so no shadow is created for the statue.
    /// </summary>
    protected override void createShadow()
    {
    }

    public override void update(float p_deltaTime)
    {
        base.update(p_deltaTime);

        if (m_shooting)
        {
            if (shaking)
            {
                shakeTimer += Time.deltaTime;
                // shakeTimer starts at SHAKE_DELAY, so the first shake step lands immediately.
                // Steps 1 to 15 offset the statue, and step 16 ends the shake about 15 × 0.06 =
                // 0.9 seconds later.
                if (shakeTimer >= SHAKE_DELAY)
                {
                    shakeTimer = 0;
                    shakeCount++;
                    if (shakeCount >= SHAKE_TIMES)
                    {
                        shaking = false;
                        position = originPosition;
                        m_animator.Play("shoot", OnShoot);
                    }
                    else
                    {
                        // The offset is always measured from the origin, so the statue alternates
                        // between +0.03125 and -0.03125 on x.
                        position = originPosition + Vector2.right * 0.03125f * shakeDir;
                        shakeDir *= -1;
                    }
                }
            }
        }

        else if (m_wantsSleep)
        {
            m_sleepTimer -= p_deltaTime;
            if (m_sleepTimer <= 0)
            {
                m_wantsSleep = false;
                m_sleepTimer = SLEEP_DELAY;
                m_animator.Play("deactivate");
                // The renderer is disabled only after the half-second fade to zero alpha
                // completes.
                m_renderer.DOFade(0, 0.5f).OnComplete(() => m_renderer.enabled = false);
                m_lightSource.SetActive(false);

                for (int i = 0; i < m_bullets.Count; i++)
                {
                    // A bullet is only exploded if it still exists and is active.
                    if (m_bullets[i] != null && m_bullets[i].active)
                        m_bullets[i].explode();
                }
                m_bullets.Clear();
            }
        }
    }

    public void wake()
    {
        m_wantsSleep = false;
        // Killing with completion finishes any running fade, including the sleep fade's callback
        // that disables the renderer, so the branch below then fades the statue back in.
        m_renderer.DOKill(true);
        if (!m_renderer.enabled)
        {
            m_renderer.enabled = true;
            // Alpha is set to zero first so the half-second fade starts from invisible.
            m_renderer.color = new Color(1, 1, 1, 0);
            m_renderer.DOFade(1, 0.5f);
            m_lightSource.SetActive(true);
            m_animator.Play("activate", OnWake);
        }
        else
            m_animator.Play("idle");
    }

    private void OnWake()
    {
        m_animator.Play("idle");
    }

    public void shoot()
    {
        shaking = true;
        m_shooting = true;
        shakeTimer = SHAKE_DELAY;
        shakeCount = 0;
        // The first shake step moves the statue toward the centre of the room.
        shakeDir = position.x > 0 ? -1 : 1;
    }

    private void OnShoot(int frame)
    {
        // The bullet is fired on frame 5 of the shoot animation, and frame 8 ends the shot.
        if (frame == 5)
            shootBulletAtTarget(m_player.position);
        if (frame == 8)
        {
            m_shooting = false;
            m_animator.Play("idle");
        }
    }

    private void shootBulletAtTarget(Vector2 p_target)
    {
        AudioController.Play("FireSpirit-SpiralProj");

        Bullet bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, m_bullet.name, true, true);
        bullet.position = position;
        // The bullet travels at speed 0.5 along the unit vector from the statue toward the target
        // position.
        bullet.shootDefault(0.5f, (p_target - position).normalized, false, false);
        m_bullets.Add(bullet);
    }

    public void sleep()
    {
        m_wantsSleep = true;
        m_sleepTimer = SLEEP_DELAY;
        // Sleep during a shake cancels the shot and puts the statue back at its origin. Once the
        // shake is over and the animation is playing, m_shooting stays set and the shot finishes
        // first.
        if (shaking)
        {
            shaking = false;
            m_shooting = false;
            position = originPosition;
        }
    }
}
