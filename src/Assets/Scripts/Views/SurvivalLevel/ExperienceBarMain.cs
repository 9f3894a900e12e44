/*
 * Shows the player's current level and progress toward the next one as a slider, a level label and
 * an "xp/needed" text. The values are set once in Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ExperienceBarMain : ViewComponent {

    public const float MAX_TIME_SHOW_POPUP = 5;

    public Slider m_experienceBar;
    public TextMeshProUGUI m_levelLabel;
    public TextMeshProUGUI m_nextLevelExperiencePoints;
    bool m_isShowingPopup = false;
    float m_popupShowTimer = 0;

    public override void Initialize() {
        base.Initialize();

        PlayerData data = m_dataController.playerData;
        int requiredXpForThisLevel = data.levelData.getXpNeededForLevel(data.levelData.level + 1);

        m_experienceBar.minValue = 0;
        m_experienceBar.maxValue = requiredXpForThisLevel;
        m_experienceBar.value = data.levelData.xp;

        m_levelLabel.text = data.levelData.level.ToString();
        // For example, xp 120 of 300 shows "120/300", with the "/300" part coloured.
        m_nextLevelExperiencePoints.text = string.Format("{0}<color=#fd87b8>/{1}</color>", data.levelData.xp, requiredXpForThisLevel);
    }
}
