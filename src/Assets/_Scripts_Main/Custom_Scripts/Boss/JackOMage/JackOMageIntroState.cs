/*
 * Runs the JackOMage entrance as a coroutine on the boss. Jack is hidden off view with hit and
 * damage boxes off, while two pumpkin bombs spawn under a tinted underlay and a heat wave. After
 * two seconds he appears on floor 2, and his spawn and laugh animations each play for their full
 * lengths. The health bar then fills, boss music starts and the tint fades. One second later the
 * intro is marked finished and the vine attack begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Tom.AudioCore;

public class JackOMageIntroState : JackOMageBossState
{
	public CameraFilterPack_Distortion_Wave_Horizontal heatDistortion;
	public JackOMageIntroState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		base.enter();
		m_jack.damager.active = false;
		m_jack.hitBox.active = false;

		m_jack.StartCoroutine(intro());
	}

	public IEnumerator intro()
	{
		// y = -100 keeps Jack out of view until he is placed on floor 2.
		m_jack.position = new Vector2(0, -100);
		Room room = m_gameController.currentRoom;
		m_effectsController.BlendModeFadeUnderlay(ColorUtils.ToColor("#9C7B00"), BlendModes.BlendMode.HardMix, 0, 1, 2f);
		heatDistortion = m_effectsController.heat;
		heatDistortion.enabled = true;
		heatDistortion.WaveIntensity = 22f;
		Bomb pumpkinBomb = m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, "PumpkinBombNew", false, true);
		pumpkinBomb.m_explosionTime = 2f;
		pumpkinBomb.position = new Vector2(-0.8f, room.getFloorYPos(2));
		pumpkinBomb = m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, "PumpkinBombNew", false, true);
		pumpkinBomb.m_explosionTime = 2f;
		pumpkinBomb.position = new Vector2(0.8f, room.getFloorYPos(2));
		// Matches the bombs' 2 s explosion time set above.
		yield return new WaitForSeconds(2f);
		m_jack.position = new Vector2(0f, room.getFloorYPos(2));
		m_jack.animator.Play("spawn");
		// Tweens the wave intensity from 22 to zero over one second, then disables the filter.
		DOTween.To(()=>heatDistortion.WaveIntensity, x=> heatDistortion.WaveIntensity = x, 0f, 1f)
		.OnComplete(()=>{heatDistortion.enabled = false;});
		// Waits the length of the animation now playing, which is spawn.
		yield return new WaitForSeconds(m_jack.animator.GetCurrentAnimationLength());
		m_jack.animator.Play("laugh");
		m_jack.gameHud.m_bossHealthView.gameObject.SetActive(true);
		m_jack.gameHud.m_bossHealthView.animateFill();
		AudioController.Play("Jack-SpecialLaugh");
		yield return new WaitForSeconds(m_jack.animator.GetCurrentAnimationLength());
		m_jack.animator.Play("idle");
		m_gameController.currentRoom.PlayBossMusic();
		m_effectsController.BlendModeFadeUnderlay(ColorUtils.ToColor("#9C7B00"), BlendModes.BlendMode.HardMix, 1, 0, 2f);
		yield return new WaitForSeconds(1f);
		m_jack.finishedIntro = true;
		m_jack.changeState(JackOMage.State.VINE_ATTACK);
	}
}
