/*
 * Floor container. On initialize it gathers every FloorSegmentEntity child, initializes each one,
 * collects their colliders and sets the floor height from the first segment. It also offers random
 * segment picks, paired retract and solidify sequences, and layer changes applied to all segments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloorEntity : Entity
{
    protected float m_floorHeight;
    protected FloorSegmentEntity[] m_floorSegments;
    protected List<Collider2D> m_floorColliders;

    public float floorHeight
    {
        get { return m_floorHeight; }
    }

    public List<Collider2D> floorColliders
    {
        get { return m_floorColliders; }
    }

    public FloorSegmentEntity[] floors
    {
        get { return m_floorSegments; }
    }

    public override void initialize()
    {
        base.initialize();
        // Passing true includes inactive children.
        m_floorSegments = GetComponentsInChildren<FloorSegmentEntity>(true);

        m_floorColliders = new List<Collider2D>();
        for (int i = 0; i < m_floorSegments.Length; i++)
        {
            m_floorSegments[i].initialize();
            m_floorColliders.Add(m_floorSegments[i].collider2D);
        }

        // Needs at least one segment. Height is the first segment's y plus 0.125, e.g. y 2.0 gives
        // 2.125.
        m_floorHeight = m_floorSegments[0].position.y + 0.125f;
    }

    public FloorSegmentEntity getRandomFloorSegment(List<FloorSegmentEntity> excludes = null)
    {
        // Exclusions are removed from a copy, so m_floorSegments keeps every segment. Excluding
        // all of them leaves nothing to pick from.
        if (excludes != null && excludes.Count > 0)
        {
            List<FloorSegmentEntity> segments = new List<FloorSegmentEntity>(m_floorSegments);
            for (int i = 0; i < excludes.Count; i++)
            {
                segments.Remove(excludes[i]);
            }

            return segments[UnityEngine.Random.Range(0, segments.Count)];
        }
        else
        {
            // The integer Random.Range excludes the upper bound, so every segment can be returned.
            return m_floorSegments[UnityEngine.Random.Range(0, m_floorSegments.Length)];
        }
    }

    public void retractFloor()
    {
        StartCoroutine(retractFloorSequence());
    }

    public IEnumerator retractFloorSequence()
    {
        // Segments change in pairs, 0 and 1, then 2 and 3, half a second apart, which requires an
        // even count.
        for (int i = 0; i < m_floorSegments.Length; i += 2)
        {
            m_floorSegments[i].retract();
            m_floorSegments[i + 1].retract();

            yield return new WaitForSeconds(0.5f);
        }
    }

    public void solidifyFloors()
    {
        StartCoroutine(solidifyFloorSequence());
    }

    public IEnumerator solidifyFloorSequence()
    {
        for (int i = 0; i < m_floorSegments.Length; i += 2)
        {
            m_floorSegments[i].solidify();
            m_floorSegments[i + 1].solidify();

            yield return new WaitForSeconds(0.5f);
        }
    }

    public void changeFloorLayer(LayerMask p_layer)
    {
        for (int i = 0; i < m_floorSegments.Length; i++)
        {
            m_floorSegments[i].changeLayer(p_layer);
        }
    }

    public LayerMask getFloorLayer()
    {
        // Only the first segment is read. changeFloorLayer sets the same value on all of them.
        return m_floorSegments[0].gameObject.layer;
    }
    
    protected override void createShadow() { }
}
