/*
 * Treasure item on display. On initialize it rises 0.5 units in 0.5 s, drops back to its start in
 * 0.75 s, and then bobs 0.25 units above that point forever; all of this runs through tweens, so
 * update does nothing. setTreasure sets the sprite from the data's icon, and vanish fades the
 * sprite out.
 */
using UnityEngine;
using NaughtyAttributes;
using DG.Tweening;

public class Treasure : Entity
{
    [Header("Bob Settings")]
    [SerializeField]
    protected float m_bobbingHeight;
    [SerializeField]
    protected float m_bobbingSpeed;
    private float m_delta;
    private Vector2 originPosition;
    protected GameDataEditor.GDETreasureData m_treasure;

    public GameDataEditor.GDETreasureData treasure { get { return m_treasure; } }

    public override void initialize()
    {
        base.initialize();

        originPosition = position;

        Sequence moveUpSeq = DOTween.Sequence();

        moveUpSeq.Append(transform.DOMoveY(position.y + 0.5f, 0.5f)).Append(
           transform.DOMoveY(originPosition.y, 0.75f)).OnUpdate(() =>
           {
               Vector3 pos = transform.position;
               pos.x = pos.x + (Mathf.Sin(GameTime.time * 10) * 0.25f);
           }).OnComplete(()=>
           {
               // position is read when the tween completes, by which time the item is back at the
               // origin, so the loop moves between originPosition.y and 0.25 above it, 1 s each
               // way.
               transform.DOMoveY(position.y + 0.25f, 1f).SetLoops(-1, LoopType.Yoyo);
            });
    }

    public override void update(float p_deltaTime)
    {
    }

    public override void updateShadow(float p_deltaTime)
    {
    }

    public void vanish()
    {
        // Marked inactive straight away while the 0.25 s fade runs.
        active = false;
        m_renderer.DOFade(0.0f, 0.25f);
    }

    public void setTreasure(GameDataEditor.GDETreasureData p_treasure)
    {
        m_treasure = p_treasure;
        updateRenderer();
    }

    public void updateRenderer()
    {
        m_renderer.sprite = ResourceManager.GetIcon(m_treasure.icon);
    }
}
