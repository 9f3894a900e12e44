/*
 * Shadowless slash entity whose move tweens it linearly by p_distance along p_direction over
 * p_duration, then destroys it.
 */
using DG.Tweening;
using UnityEngine;

public class SlashEffect : Entity
{
    public TileEffect m_tileEffect;
    
    public void move(float p_distance, Vector2 p_direction, float p_duration)
    {
        Vector2 destination = position + p_direction * p_distance;
        transform.DOMove(destination, p_duration).SetEase(Ease.Linear).OnComplete(destroy);
    }
    
    protected override void createShadow() { }

    public override void updateShadow(float p_deltaTime) { }

    public override void OnDidDamage(HitBox p_hitBox)
    {
        base.OnDidDamage(p_hitBox);
    }
}
