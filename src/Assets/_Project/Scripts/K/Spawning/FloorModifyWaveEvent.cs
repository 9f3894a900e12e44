/*
 * At wave start, wave end, or both, depending on two flags, this retracts the room floor at
 * m_floorIndex when the modify type is REMOVE.
 */
using UnityEngine;

public class FloorModifyWaveEvent : WaveEventBehaviour
{
    public enum ModifyType
    {
        REMOVE,
        ADD
    }
    public ModifyType m_modifyType;
    public bool m_modifyOnWaveStart;
    public bool m_modifyOnWaveEnd;
    public int m_floorIndex;

    public override void OnWaveStart()
    {
        if (m_modifyOnWaveStart)
            modifyFloor();
    }

    public override void OnWaveEnd()
    {
        if (m_modifyOnWaveEnd)
            modifyFloor();
    }

    private void modifyFloor()
    {
        // The floor index must be valid for the room's m_floors list.
        if (m_modifyType == ModifyType.REMOVE)
            m_wave.room.m_floors[m_floorIndex].retractFloor();
    }
}
