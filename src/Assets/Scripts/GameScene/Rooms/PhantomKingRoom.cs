/*
 * A NormalRoom whose door is not prepared at initialize. spawnDoor later activates it, marks it
 * open, registers it with the game controller, and chains the spawn, open and idle-loop animations
 * through completion callbacks.
 */
using UnityEngine;
using DG.Tweening;


public class PhantomKingRoom : NormalRoom
{
    public GameObject m_darkOverlay;
    public GameObject m_semiDarkOverlay;


    /// <summary>
    /// Left empty so the door is not initialized or disabled until spawnDoor.
    /// </summary>
    protected override void setupDoor()
    {
        //setup door in later phase
    }

    public void spawnDoor()
    {
        m_door.gameObject.SetActive(true);
        m_door.initialize();
        m_door.m_light.SetActive(true);
        m_door.m_open = true;
        m_door.animator.Play("spawn", OnDoorSpawn);
        m_door.SetAlpha(1f);
        m_gameController.setCurrentDoor(m_door);
    }

    void OnDoorSpawn()
    {
        m_door.animator.Play("open", OnDoorOpen);
    }

    void OnDoorOpen()
    {
        m_door.animator.Play("idle-loop");
    }

}
