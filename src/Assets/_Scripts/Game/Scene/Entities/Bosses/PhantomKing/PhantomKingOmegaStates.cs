/*
 * Defines the Omega form's states: a base that exposes the boss as PhantomKingOmega, plus intro,
 * treasure-powerup and shockwave states. The intro is a coroutine that fades in a distorted Candy
 * King and runs two dialogues around the Phantom King's entrance. It then marks the intro finished
 * and hands over to the boss's next state. The treasure powerup cycles through a fixed list of
 * items, plays the summon and absorb animations, then either applies the item's effect or switches
 * to a matching attack state. The shockwave state fades the king out, moves it to the player's
 * floor and fires paired ground shockwaves, five times, before going vulnerable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GameDataEditor;

public class PhantomKingOmegaState : BossState
{
    /// <summary>
    /// Set once in the constructor by an `as` cast, so it is null when the boss passed in is not a
    /// PhantomKingOmega.
    /// </summary>
    public PhantomKingOmega m_king;

    public PhantomKingOmegaState(BossEntity p_boss) : base(p_boss)
    {
        m_king = p_boss as PhantomKingOmega;
    }
}

public class PhantomKingOmegaIntroState : PhantomKingOmegaState
{
    /// <summary>
    /// counter counts update calls while distortChroma is on. distortChroma is true only while the
    /// chroma version of the Candy King is being faded in, shown and faded out.
    /// </summary>
    private int counter;
    private bool distortChroma;

    public CameraFilterPack_Distortion_Wave_Horizontal heatDistortion;

    public PhantomKingOmegaIntroState(BossEntity p_boss) : base(p_boss){ }

    public override void enter()
    {
        base.enter();

        m_king.damager.active = false;
        m_king.hitBox.active = false;

        counter = 0;
        distortChroma = false;

        m_king.StartCoroutine(intro());
        m_king.updateIntro = true;
    }

    public override void update(float p_delta)
    {
        // On every fourth call (counter 0, 4, 8, …) the chroma offsets are re-randomised: red x in
        // 0..0.1, blue x in -0.1..0 and green y in 0..0.05. The jitter therefore changes at a
        // quarter of the update rate.
        if (!distortChroma) return;
        
        if(counter % 4 == 0)
        {
            m_king.candyKingChroma.material.SetFloat("_RedOffsetX", Random.Range(0f, 0.1f));
            m_king.candyKingChroma.material.SetFloat("_BlueOffsetX", Random.Range(-0.1f, 0f));
            m_king.candyKingChroma.material.SetFloat("_GreenOffsetY", Random.Range(0f, 0.05f));
        }

        counter++;
    }

    public IEnumerator intro()
    {
        NormalRoom room = m_gameController.currentRoom as NormalRoom;
        room.darkenRoom(true, true);

        m_king.position = new Vector2(0f, m_gameController.currentRoom.getFloorYPos(1));
        // The Phantom King's sprite, eyes and Candy King pivot are hidden, so only the chroma and
        // wavy Candy King versions are seen during the first dialogue.
        m_king.spriteRenderer.TomSetActive(false);
        m_king.eyes.TomSetActive(false);
        m_king.candyKingPivot.TomSetActive(false);
        m_king.candyKingChroma.TomSetActive(true);
        m_king.candyKingWavy.TomSetActive(true);

        float delta = 0f;
        float duration = 3f;

        float percentComplete = 0.0f;
        float alpha = 0.0f;

        distortChroma = true;

        // Fades in over 3 s, with percentComplete as elapsed time / 3. Mathf.SmoothStep clamps its
        // input, so the final frame, which overshoots 1, still sets alpha to exactly 1. For
        // example, at 1.5 s, t = 0.5 gives alpha 0.5.
        while(percentComplete < 1f)
        {
            delta += Time.deltaTime;
            percentComplete = delta / duration;

            alpha = Mathf.SmoothStep(0.0f, 1.0f, percentComplete);

            m_king.candyKingChroma.color = new Color(1f, 1f, 1f, alpha);
            m_king.candyKingWavy.tint = new Color(1f, 1f, 1f, alpha);

            yield return null;
        }

        // The Candy King's dialogue uses a vertical offset of 0; the Phantom King's dialogue later
        // uses 1.0.
        m_king.dialogueYOffset = 0f;

        GDEDialogueData candyKingIntro = new GDEDialogueData(GDEItemKeys.Dialogue_candy_king_phantom_intro);
        DialogueMenu.instance.openDialogue(candyKingIntro, m_king);

        // Polling for the dialogue's end begins only after half a second.
        yield return new WaitForSeconds(0.5f);

        while (!DialogueMenu.instance.finished)
        {
            yield return null;
        }

        AudioController.Play("phantom-king-absorb-distortion");

        delta = 0f;
        duration = 2f;
        percentComplete = 0f;
        alpha = 1f;

        // Holds at full alpha for 2 s after the absorb sound. The next loop reuses duration = 2 to
        // fade from 1 to 0 with the same clamped SmoothStep.
        while (percentComplete < 1f)
        {
            delta += Time.deltaTime;
            percentComplete = delta / duration;

            yield return null;
        }

        delta = 0f;
        percentComplete = 0f;

        while(percentComplete < 1f)
        {
            delta += Time.deltaTime;
            percentComplete = delta / duration;

            alpha = Mathf.SmoothStep(1.0f, 0.0f, percentComplete);

            m_king.candyKingChroma.color = new Color(1f, 1f, 1f, alpha);
            m_king.candyKingWavy.tint = new Color(1f, 1f, 1f, alpha);

            yield return null;
        }

        distortChroma = false;
        m_king.candyKingChroma.TomSetActive(false);
        m_king.candyKingWavy.TomSetActive(false);

        // The effects controller's heat wave is switched on at intensity 22. After the entrance
        // starts, DOTween brings it to 0 over 1 s and disables it on completion.
        heatDistortion = m_effectsController.heat;
        heatDistortion.enabled = true;
        heatDistortion.WaveIntensity = 22f;

        yield return new WaitForSeconds(0.5f);
        
        AudioController.Play("PhantomKing-Spawn");
        m_king.spriteRenderer.TomSetActive(true);
        m_king.position = new Vector2(0f, room.getFloorYPos(1));
        // The entrance's frame callback plays the laugh at frame 62 and the attack voice at frame
        // 78. The coroutine waits the full animation length before switching to idle.
        m_king.animator.Play("entrance", OnPhantomKingEnterPlaying);

        DOTween.To(() => heatDistortion.WaveIntensity, x => heatDistortion.WaveIntensity = x, 0, 1).OnComplete( () => { heatDistortion.enabled = false; } );

        yield return new WaitForSeconds(m_king.animator.GetCurrentAnimationLength());
        m_king.animator.Play("idle");

        // The boss health bar appears and fills only after the entrance, together with the boss
        // music.
        m_king.gameHud.m_bossHealthView.gameObject.SetActive(true);
        m_king.gameHud.m_bossHealthView.animateFill();

        m_gameController.currentRoom.PlayBossMusic();

        m_king.dialogueYOffset = 1.0f;
        GDEDialogueData phantomIntro = new GDEDialogueData(GDEItemKeys.Dialogue_phantom_king_omega_intro);
        DialogueMenu.instance.openDialogue(phantomIntro, m_king);

        yield return new WaitForSeconds(0.5f);

        while(!DialogueMenu.instance.finished)
        {
            yield return null;
        }

        room.lightenRoom();

        yield return new WaitForSeconds(1.0f);

        // The intro ends with the king invincible and the intro flags flipped; goToNextState then
        // chooses what follows.
        m_king.setInvincible(true);
        m_king.updateIntro = false;
        m_king.finishedIntro = true;

        m_king.goToNextState();
    }

    private void OnPhantomKingEnterPlaying(int frame)
    {
        if(frame == 62)
        {
            AudioController.Play("PhantomKing-Laugh");
        }

        if(frame == 78)
        {
            AudioController.Play("PhantomKing-AttackVoice");
        }
    }
}

public class PhantomKingOmegaTreasurePowerup : PhantomKingOmegaState
{
    /// <summary>
    /// treasureIndex is not reset in enter, so it persists across visits and walks the list in
    /// order, wrapping to 0 after the eighth entry. For example, the first visit gets shockwave,
    /// the second pup, and the ninth shockwave again.
    /// </summary>
    private int treasureIndex;
    private string currentTreasure;
    private bool treasureSummoned;

    /// <summary>
    /// Each key is matched in OnAbsorbEnd. Shockwave and trailblazer appear twice, so each comes up
    /// twice per cycle of eight.
    /// </summary>
    public string[] treasures = new string[]
    {
        GDEItemKeys.Charm_shockwaveCharm,
        GDEItemKeys.Charm_pupCharm,
        GDEItemKeys.Treasure_SoulTaffy,
        GDEItemKeys.Charm_trailblazerCharm,
        GDEItemKeys.Charm_shockwaveCharm,
        GDEItemKeys.Treasure_MoonlitBubblegum,
        GDEItemKeys.Charm_wingCharm,
        GDEItemKeys.Charm_trailblazerCharm
    };

    public PhantomKingOmegaTreasurePowerup(BossEntity p_boss) : base(p_boss) { }

    public override void enter()
    {
        currentTreasure = treasures[treasureIndex];
        treasureIndex++;
        if (treasureIndex >= treasures.Length)
            treasureIndex = 0;
        treasureSummoned = false;

        // The king stays invincible for the whole state, and its familiars are despawned as the
        // summon starts.
        m_king.setInvincible(true);

        AudioController.Play("PhantomKing-AttackVoice");

        m_king.animator.Play("treasure-summon");
        m_king.despawnFamiliars();
    }

    public override void update(float p_delta)
    {
        // The absorb starts once, on the first update in which "treasure-summon" is past frame 7;
        // treasureSummoned stops it from repeating.
        if(!treasureSummoned && m_king.animator.CurrentAnimationName.Equals("treasure-summon") && m_king.animator.CurrentFrame > 7)
        {
            treasureSummoned = true;
            string icon = string.Empty;
            // Only the SoulTaffy and MoonlitBubblegum keys are read as treasure data; every other
            // key is read as charm data for its icon.
            if (currentTreasure.Equals(GDEItemKeys.Treasure_SoulTaffy) || currentTreasure.Equals(GDEItemKeys.Treasure_MoonlitBubblegum))
            {
                icon = new GDETreasureData(currentTreasure).icon;
            }
            else
            {
                icon = new GDECharmData(currentTreasure).icon;
            }

            m_king.treasure.startAbsorb(icon);
        }

        // From then on, the treasure object is advanced on every update for the rest of this
        // state.
        if (treasureSummoned)
        {
            m_king.treasure.update(p_delta);
        }

        // When "absorb-treasure" reaches its last frame, "absorb-treasure-end" is played. Because
        // the animation name then changes, this fires only once per absorb.
        if(m_king.animator.CurrentAnimationName.Equals("absorb-treasure") && m_king.animator.CurrentFrame == m_king.animator.CurrentFrameCount - 1)
        {
            AudioController.Play("PhantomKing-AttackVoice");
            m_king.animator.Play("absorb-treasure-end", OnAbsorbEnd);
        }
    }

    /// <summary>
    /// Shockwave and trailblazer switch to their attack states. The other keys apply an effect and
    /// let goToNextState pick the next state.
    /// </summary>
    private void OnAbsorbEnd()
    {
        if (currentTreasure.Equals(GDEItemKeys.Charm_shockwaveCharm))
        {
            m_king.changeState(PhantomKingOmega.State.SHOCK_WAVE);
        }
        else if (currentTreasure.Equals(GDEItemKeys.Treasure_SoulTaffy))
        {
            // Gives the king 2 points of armor and updates the health bar's soul display.
            m_king.health.currentArmor = 2;
            m_king.gameHud.m_bossHealthView.animateSoulHealth();
            m_king.goToNextState();
        }
        else if (currentTreasure.Equals(GDEItemKeys.Charm_pupCharm))
        {
            // If the player has a goober, that goober is turned with transformIntoOther. Otherwise
            // a phantom goober is spawned at x = 0 on floor 3 and stored on the king. The wing
            // charm below does the same with a boobat.
            if (m_gameController.player.goober != null)
            {
                m_gameController.player.goober.transformIntoOther();
            }
            else
            {
                m_king.phantomGoober = m_gameController.currentRoom.Spawn<Goober>(EntityType.FAMILIAR, "PhantomGoober");
                m_king.phantomGoober.position = new Vector2(0, m_gameController.currentRoom.getFloorYPos(3));
                m_king.phantomGoober.spawn();
            }
            m_king.goToNextState();
        }
        else if (currentTreasure.Equals(GDEItemKeys.Charm_trailblazerCharm))
        {
            m_king.changeState(PhantomKingOmega.State.TRAIL_BLAZER);
        }
        else if (currentTreasure.Equals(GDEItemKeys.Treasure_MoonlitBubblegum))
        {
            // Activates the king's bubble shield with defense 1 and gives it a short scale punch.
            m_king.bubbleShield.m_defense = 1;
            m_king.bubbleShield.TomSetActive(true);
            m_king.bubbleShield.OnSpawn();
            m_king.bubbleShield.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 10, 1.0f);
            m_king.goToNextState();
        }
        else if (currentTreasure.Equals(GDEItemKeys.Charm_wingCharm))
        {
            if (m_gameController.player.boobat != null)
            {
                m_gameController.player.boobat.transformIntoOther();
            }
            else
            {
                m_king.phantomBoobat = m_gameController.currentRoom.Spawn<Boobat>(EntityType.FAMILIAR, "PhantomBoobat");
                m_king.phantomBoobat.position = new Vector2(0, m_gameController.currentRoom.getFloorYPos(3));
                m_king.phantomBoobat.spawn();
            }
            m_king.goToNextState();
        }

    }
}

public class PhantomKingOmegaShockwaveState : PhantomKingOmegaState
{
    /// <summary>
    /// MAX_SHOCKWAVES is the number of fade-and-attack cycles. At FADE_SPEED 4 per second a full
    /// fade takes 0.25 s, and the attack starts once a fade-in passes ALPHA_THRESHOLD.
    /// </summary>
    private const int MAX_SHOCKWAVES = 5;
    private const float FADE_SPEED = 4.0f;
    private const float ALPHA_THRESHOLD = 0.5f;

    private int currentShockwaves;
    private bool fadingIn;
    private bool fadingOut;
    private bool attacking;
    private float alpha;
    /// <summary>
    /// Two spike vines, one on each wall, spawned on enter.
    /// </summary>
    private TiledVine[] phantomSpikes;

    public PhantomKingOmegaShockwaveState(BossEntity p_boss) : base(p_boss) { }

    private void spawnPhantomSpikes()
    {
        phantomSpikes = new TiledVine[2];
        phantomSpikes[0] = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "PhantomSpikes");
        // despawnAfterTime is false, so the vines stay until exit despawns them.
        phantomSpikes[0].despawnAfterTime = false;
        phantomSpikes[0].spawnOnWall(1);

        phantomSpikes[1] = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "PhantomSpikes");
        phantomSpikes[1].despawnAfterTime = false;
        phantomSpikes[1].spawnOnWall(-1);
    }

    public override void exit()
    {
        for (int i = 0; i < phantomSpikes.Length; i++)
        {
            phantomSpikes[i].despawn(true);
        }
    }

    public override void enter()
    {
        fadingIn = false;
        fadingOut = false;
        attacking = false;
        alpha = 1f;
        currentShockwaves = 0;

        m_king.setInvincible(true);
        // The dark-aura animation plays first; its completion calls fadeOut, which starts the
        // first cycle.
        m_king.animator.Play("spawn-dark-aura", fadeOut);

        spawnPhantomSpikes();
    }

    public override void update(float p_delta)
    {
        if(fadingOut)
        {
            // For example, at 60 updates per second alpha drops by about 0.067 per update and
            // reaches 0 after 15 updates.
            alpha -= FADE_SPEED * p_delta;
            m_king.spriteRenderer.color = new Color(1f, 1f, 1f, alpha);
            m_king.shadow.color = new Color(m_king.shadow.color.r, m_king.shadow.color.g, m_king.shadow.color.b, alpha);

            if(alpha <= 0f)
            {
                m_king.spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
                m_king.shadow.color = new Color(m_king.shadow.color.r, m_king.shadow.color.g, m_king.shadow.color.b, 0f);
                // At full transparency the king jumps to a random x in -1.5..1.5 on the floor the
                // player is on now. fadeIn sets fadingIn, and that block comes next in the same
                // call, so the fade-in's first step happens immediately.
                m_king.position = new Vector2(Random.Range(-1.5f, 1.5f), m_gameController.currentRoom.getFloorYPos(m_gameController.player.getFloor()));
                fadingOut = false;
                fadeIn();
            }
        }

        if(fadingIn)
        {
            alpha += FADE_SPEED * p_delta;
            m_king.spriteRenderer.color = new Color(1f, 1f, 1f, alpha);
            m_king.shadow.color = new Color(m_king.shadow.color.r, m_king.shadow.color.g, m_king.shadow.color.b, alpha);

            // At alpha 0.5, about 0.125 s into the fade-in, the attack animation starts; the
            // attacking flag blocks a second start.
            if (!attacking && alpha >= ALPHA_THRESHOLD)
            {
                attack();
            }

            if(alpha >= 1.0f)
            {
                m_king.spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                m_king.shadow.color = new Color(m_king.shadow.color.r, m_king.shadow.color.g, m_king.shadow.color.b, 1f);
                fadingIn = false;
            }
        }

        if(attacking)
        {
            // The shockwaves are released at frame 10 of "attack-blue". Clearing attacking here
            // limits each attack to one pair.
            if(m_king.animator.CurrentAnimationName.Equals("attack-blue") && m_king.animator.CurrentFrame == 10)
            {
                attacking = false;
                spawnShockWaves();
            }
        }
    }

    private void fadeOut()
    {
        AudioController.Play("PhantomKing-Laugh");
        m_king.animator.Play("laugh-blue-loop");
        fadingOut = true;
        alpha = 1.0f;
    }

    private void fadeIn()
    {
        fadingIn = true;
        alpha = 0f;
    }

    private void attack()
    {
        attacking = true;
        m_king.animator.Play("attack-blue", OnAttackLoopFinished);
    }

    private void spawnShockWaves()
    {
        AudioController.Play("PhantomKing-AttackVoice-Blue");
        Bullet shockwave = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, "PhantomShockwave");
        // Two bullets, 0.25 to either side of the king at its floor's height, moving right and
        // left at speed 0.75.
        shockwave.position = new Vector2(m_king.position.x + 0.25f, m_gameController.currentRoom.getFloorYPos(m_king.getFloor()));
        shockwave.shootDefault(0.75f, Vector2.right);

        shockwave = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, "PhantomShockwave");
        shockwave.position = new Vector2(m_king.position.x - 0.25f, m_gameController.currentRoom.getFloorYPos(m_king.getFloor()));
        shockwave.shootDefault(0.75f, Vector2.left);
    }

    /// <summary>
    /// "attack-blue" is followed by "attack-blue-finish", and the end of that animation counts the
    /// cycle.
    /// </summary>
    private void OnAttackLoopFinished()
    {
        m_king.animator.Play("attack-blue-finish", OnFinishedAttack);
    }

    private void OnFinishedAttack()
    {
        // After the fifth finished attack the state changes to VULNERABLE; until then the king
        // fades out for another cycle.
        currentShockwaves++;

        if(currentShockwaves >= MAX_SHOCKWAVES)
        {
            m_king.changeState(PhantomKingOmega.State.VULNERABLE);
        }
        else
        {
            fadeOut();
        }
    }
}
