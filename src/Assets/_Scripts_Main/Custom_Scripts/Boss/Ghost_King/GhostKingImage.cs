/*
 * Drives one Ghost King image: whether its hits reach the king, its visibility and its animations.
 * initializeImage binds it to the king, gives it an invincible health of its own and leaves it
 * hidden, harmless and idle. Alpha changes go through one tracked tween that each new change kills
 * first. showGhostPosition runs a separate DOTween sequence that flashes the image and then sets
 * finishedShowingPosition, which callers can poll.
 */
using DG.Tweening;
using UnityEngine;

public class GhostKingImage : EnemyEntity
{
	private GhostKing m_king;
	private Health m_ownHealth;
	private Sequence m_showSequence;
	private Tween m_alphaTween;
	private bool m_finishedShowingPosition;

	// the real image wears the king's own health, so hits on it land on the king
	public void setReal(bool p_real)
	{
		m_health = p_real ? m_king.health : m_ownHealth;
	}

	public Vector2 localPosition
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public bool finishedShowingPosition
	{
		get { return m_finishedShowingPosition; }
	}

	public void initializeImage(GhostKing p_king)
	{
		m_king = p_king;
		// Cleared before initialize() runs; setReal(false) then fills it with the image's own
		// health.
		m_health = null;
		initialize();
		m_ownHealth = new Health();
		m_ownHealth.initialize(this);
		// Fake images carry this invincible health, so hits on them cannot hurt anyone.
		m_ownHealth.invincible = true;
		setReal(false);
		m_finishedShowingPosition = false;
		// Damager and hit box stay off until a caller turns them on.
		setDamageData(false, false);
		setImageAlpha(0f);
		m_animator.Play("idle");
	}

	public void setDamageData(bool p_damager, bool p_hitBox)
	{
		m_damager.active = p_damager;
		m_hitBox.active = p_hitBox;
	}

	public void setImageAlpha(float p_alpha)
	{
		// Kills any running fade first so it cannot overwrite this value on a later frame; it does
		// not stop m_showSequence.
		killAlphaTween();
		Color color = m_renderer.color;
		m_renderer.color = new Color(color.r, color.g, color.b, p_alpha);
	}

	public void animateAlpha(float p_from, float p_to, float p_duration)
	{
		// Snaps the alpha to the start value, then fades from there.
		setImageAlpha(p_from);
		animateAlpha(p_to, p_duration);
	}

	public void animateAlpha(float p_to, float p_duration)
	{
		killAlphaTween();
		m_alphaTween = m_renderer.DOFade(p_to, p_duration);
	}

	public void setAnimation(string p_animation)
	{
		if (p_animation == "explode")
		{
			AudioController.Play("GhostKing-Disappear");
			// When the explode clip ends, the image is hidden and goes back to idle.
			m_animator.Play(p_animation, () => { setImageAlpha(0f); m_animator.Play("idle"); });
		}
		else if (p_animation == "damaged")
		{
			m_animator.Play(p_animation, () => { m_animator.Play("idle"); });
		}
		else
		{
			m_animator.Play(p_animation);
		}
	}

	public void showGhostPosition(float p_delay, float p_duration, bool p_isReal)
	{
		m_finishedShowingPosition = false;
		// Killing the old sequence drops its OnComplete, which is why the flag is reset to false
		// above.
		if (m_showSequence != null)
			m_showSequence.Kill();

		setImageAlpha(0f);
		setAnimation(p_isReal ? "laugh" : "idle");

		m_showSequence = DOTween.Sequence();
		m_showSequence.AppendInterval(p_delay);
		m_showSequence.AppendCallback(() => { AudioController.Play("GhostKing-Reappear"); });
		// After the delay, the image fades up to half alpha and back to 0, each half taking half
		// the duration; a duration of 2 gives 1 s in and 1 s out.
		m_showSequence.Append(m_renderer.DOFade(0.5f, p_duration * 0.5f));
		m_showSequence.Append(m_renderer.DOFade(0f, p_duration * 0.5f));
		m_showSequence.OnComplete(() => { m_finishedShowingPosition = true; });
	}

	private void killAlphaTween()
	{
		// Skips killing tweens that DOTween has already finished or recycled.
		if (m_alphaTween != null && m_alphaTween.IsActive())
			m_alphaTween.Kill();
		m_alphaTween = null;
	}
}
