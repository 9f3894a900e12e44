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

        BelvaZa.SetActive(noTasksContainer, false);
    }

    public void Update()
    {
        // no tasks left
        if (!BelvaZa.isActive(paigeContainer) && !BelvaZa.isActive(hectorContainer) && !BelvaZa.isActive(noTasksContainer))
        {
            BelvaZa.SetActive(noTasksContainer, true);
        }
    }
    
}
