/*
 * Journal page that lists the side tasks of two characters. Opening it initializes each
 * character's task container, passes each container that character's saved NPC state and hides the
 * no-tasks panel. After that, each frame shows the panel once both task containers are inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideTaskPage : JournalPage
{

    public SideTaskContainer paigeContainer, hectorContainer;
    public RectTransform noTasksContainer;
    public override void OpenPage ()
    {
        base.OpenPage();

        // create additional structure for each creature's dialogue
        paigeContainer.Initialize();
        hectorContainer.Initialize();

        // update the state for each character's tasks
        HectorNPCState hectorState = m_dataController.playerData.npcData.hectorState;
        hectorContainer.SetTask(hectorState);

        PaigeNPCState paigeState = m_dataController.playerData.npcData.paigeState;
        paigeContainer.SetTask(paigeState);

        TomUtils.SetActive(noTasksContainer, false);
    }

    public void Update()
    {
        // no tasks left
        if (!TomUtils.isActive(paigeContainer) && !TomUtils.isActive(hectorContainer) && !TomUtils.isActive(noTasksContainer))
        {
            TomUtils.SetActive(noTasksContainer, true);
        }
    }
    
}
