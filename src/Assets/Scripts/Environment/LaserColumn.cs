/*
 * A beam column that toggles on and off. activate shows the renderer, fades particles in and
 * starts a looping sound. It enables the damager only after the spawn animation ends. deactivate
 * fades out and hides the renderer after the dissipate animation. With m_shootsProjectiles set,
 * update fires bullets in two alternating volleys per random formation. Player death and revive
 * events pause and restart the beam sound, and destroy unsubscribes from them.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class LaserColumn : Entity
{
    public float shootSpeed = 2.5f;
    public float shootDelay = 0.9f;
    
    public bool m_shootsProjectiles;
    public bool shootsProjectilesAtAngles;
    public Bullet m_projectilePrefab;
    public string m_beamLoopAudio;
    public List<ParticleSystem> m_particles;

    /// <summary>
    /// m_particleAlpha is tweened toward m_targetAlpha. While m_animateAlpha is set, Update copies
    /// it into each particle system's start colour.
    /// </summary>
    private bool m_animateAlpha = false;
    private float m_targetAlpha = 0f;
    private float m_particleAlpha = 0f;
    private Tweener m_alphaTween;
    
    private float m_shootTimer;
    /// <summary>
    /// 0 before a new formation's first volley, 1 before its second.
    /// </summary>
    private int m_shootOffset;
    private int m_shootingSide;
    /// <summary>
    /// One entry per floor row index passed to getFloorYPos. Rows marked 0 fire in the first volley
    /// and rows marked 1 in the second, so every row fires once per formation.
    /// </summary>
    private int[] m_currentFormation;
    private List<int[]> m_projectileFormations;
    /// <summary>
    /// Spawned bullets are kept so destroy can explode those still active.
    /// </summary>
    private List<Bullet> m_projectiles;
    
    private Stem.SoundInstance beamLoop;
    /// <summary>
    /// Records whether the beam should sound, so a revive restarts the loop only for an active
    /// column.
    /// </summary>
    private bool m_beamActive;

    public override void initialize()
    {
        base.initialize();
        m_beamActive = false;

        m_animateAlpha = false;
        m_particleAlpha = 0;
        m_targetAlpha = 0f;
        // The column starts hidden and harmless until activate.
        m_damager.gameObject.SetActive(false);
        m_renderer.gameObject.SetActive(false);
        
        // These handlers are removed again in destroy.
        m_player.playerDeath += OnPlayerDeath;
        m_player.playerRevive += OnPlayerRevive;

        for (int i = 0; i < m_particles.Count; i++)
        {
            var main = m_particles[i].main;
            main.startColor = new Color(1f, 1f, 1f, m_particleAlpha);
        }

        if (m_shootsProjectiles)
        {
            m_shootOffset = 0;
            m_shootTimer = 0;
            m_projectiles = new List<Bullet>();
            // {0,1,1,0} is listed twice, so it is drawn 2 times in 7.
            m_projectileFormations = new List<int[]>()
            {
                new[] {0, 1, 1, 0},
                new[] {1, 0, 1, 0},
                new[] {1, 1, 0, 0},
                new[] {1, 0, 0, 1},
                new[] {0, 1, 0, 1},
                new[] {0, 0, 1, 1},
                new[] {0, 1, 1, 0},
            };
        }
    }

    private void OnPlayerDeath()
    {
        ReleaseBeamAudio();
    }

    private void OnPlayerRevive()
    {
        if (m_beamActive)
        {
            PlayBeamAudio();
        }
    }

    public void activate()
    {
        m_damager.gameObject.SetActive(false);
        m_renderer.gameObject.SetActive(true);
        // The damager stays off through the spawn animation, and OnActivate turns it on
        // afterwards.
        m_animator.Play("spawn", OnActivate);

        m_animateAlpha = true;
        // Killing with complete jumps a running fade to its end value, and the new tween starts
        // from there.
        if (m_alphaTween != null && m_alphaTween.IsActive())
        {
            m_alphaTween.Kill(true);
        }

        m_targetAlpha = 1f;
        // Fades from the current alpha to 1 over one second.
        m_alphaTween = DOTween.To(() => m_particleAlpha, x => m_particleAlpha = x, m_targetAlpha, 1f);

        m_beamActive = true;
        PlayBeamAudio();
    }

    public void deactivate()
    {
        ReleaseBeamAudio();
        m_beamActive = false;
        // Sound and the flag are cleared before this check, so an inactive object still goes
        // silent. The animation and fade only run when active.
        if (!gameObject.activeSelf)
        {
            return;
        }
        
        if (m_damager)
        {
            m_damager.gameObject.SetActive(false);
            m_animator.Play("dissipate", OnDeactivate);

            m_animateAlpha = true;
            if (m_alphaTween != null && m_alphaTween.IsActive())
            {
                m_alphaTween.Kill(true);
            }

            m_targetAlpha = 0f;
            m_alphaTween = DOTween.To(() => m_particleAlpha, x => m_particleAlpha = x, m_targetAlpha, 1f);
        }
    }

    private void OnActivate()
    {
        // Resetting the timer and phase makes the first volley fire on the first update after the
        // beam becomes damaging.
        m_shootTimer = 0;
        m_shootOffset = 0;
        m_damager.gameObject.SetActive(true);
        m_animator.Play("idle");
    }

    public override void update(float p_deltaTime)
    {
        if (m_shootsProjectiles)
        {
            // No shooting while the damager is off, which covers the spawn and dissipate phases.
            if (!m_damager.gameObject.activeSelf)
            {
                return;
            }
            m_shootTimer -= p_deltaTime;

            // A volley fires and the timer resets to shootDelay. With 0.9 that is one volley every
            // 0.9 s, two per formation.
            if (m_shootTimer <= 0)
            {
                m_shootTimer = shootDelay;
                // Columns right of x = 0 fire left (-1), and all others fire right (+1).
                m_shootingSide = position.x > 0 ? -1 : 1;

                if (m_shootOffset == 0)
                {
                    // The integer Random.Range excludes the upper bound, so any of the seven
                    // formations can be picked.
                    m_currentFormation = m_projectileFormations[Random.Range(0, m_projectileFormations.Count)];
                    
                    for (int i = 0; i < m_currentFormation.Length; i++)
                    {
                        if (m_currentFormation[i] != 0)
                        {
                            continue;
                        }
                        
                        Room room = m_gameController.currentRoom;
                        float y = room.getFloorYPos(i);
                        // Bullets appear half a unit out on the firing side.
                        float x = position.x + (0.5f * m_shootingSide);
                    
                        Bullet bullet = room.Spawn<Bullet>(EntityType.PROJECTILE, m_projectilePrefab.name, true, true);
                        bullet.position = new Vector2(x, y);

                        Vector2 dir = Vector2.right;
                        if (shootsProjectilesAtAngles)
                        {
                            // Angled shots get y of +0.5 or -0.5 with even odds. The vector is not
                            // normalised, so it is (1, ±0.5) times the side.
                            float offset = Random.value > 0.5f ? .5f : -.5f;
                            dir.y = offset;
                        }
                        
                        bullet.shootDefault(shootSpeed, dir * m_shootingSide);
                        
                        m_projectiles.Add(bullet);
                    }
                
                    m_shootOffset = 1;
                }
                else
                {
                    for (int i = 0; i < m_currentFormation.Length; i++)
                    {
                        if (m_currentFormation[i] != 1)
                        {
                            continue;
                        }
                        
                        Room room = m_gameController.currentRoom;
                        float y = room.getFloorYPos(i);
                        float x = position.x + (0.5f * m_shootingSide);
                    
                        Bullet bullet = room.Spawn<Bullet>(EntityType.PROJECTILE, m_projectilePrefab.name, true, true);
                        bullet.position = new Vector2(x, y);
                        // Only second-volley bullets get scaleX set here, opposite in sign to the
                        // firing side.
                        bullet.scaleX = m_shootingSide * -1;
                        
                        Vector2 dir = Vector2.right;
                        if (shootsProjectilesAtAngles)
                        {
                            float offset = Random.value > 0.5f ? .5f : -.5f;
                            dir.y = offset;
                        }
                        
                        bullet.shootDefault(shootSpeed, dir * m_shootingSide);
                        
                        m_projectiles.Add(bullet);
                    }

                    m_shootOffset = 0;
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        if (m_animateAlpha)
        {
            for (int i = 0; i < m_particles.Count; i++)
            {
                var main = m_particles[i].main;
                main.startColor = new Color(1f, 1f, 1f, m_particleAlpha);
            }

            // Colour updates stop once the tween has brought the alpha to its target.
            if (Math.Abs(m_targetAlpha - m_particleAlpha) <= float.Epsilon)
            {
                m_animateAlpha = false;
            }
        }
    }

    public override void destroy()
    {
        ReleaseBeamAudio();
        if (m_projectiles != null)
        {
            for (int i = 0; i < m_projectiles.Count; i++)
            {
                // Missing or already inactive bullets are skipped.
                if (m_projectiles[i] != null && m_projectiles[i].gameObject.activeSelf)
                {
                    m_projectiles[i].explode();
                }
            }
        }

        m_player.playerDeath -= OnPlayerDeath;
        m_player.playerRevive -= OnPlayerRevive;
        base.destroy();
    }

    void OnDeactivate()
    {
        m_renderer.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
    }
    
    private void PlayBeamAudio()
    {
        // Nothing is grabbed while sound is disabled.
        if (AudioController.IsSoundEnabled)
        {
            // Any held loop is released first, so only one beam sound instance is kept.
            ReleaseBeamAudio();
            beamLoop = Stem.SoundManager.GrabSound(m_beamLoopAudio);
            // If no sound comes back, playback is skipped.
            if (beamLoop != null)
            {
                beamLoop.Looped = true;
                beamLoop.Play();
            }
        }
    }

    private void ReleaseBeamAudio()
    {
        if (beamLoop != null)
        {
            beamLoop.Looped = false;
            beamLoop.Stop();
            Stem.SoundManager.ReleaseSound(beamLoop);
        }
    }

    protected override void createShadow() {}
}
