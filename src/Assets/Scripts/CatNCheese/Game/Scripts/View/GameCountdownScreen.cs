/*
 * Counts down 3, 2, 1 at one second per step from update's delta, punching each digit, then
 * changes the state to GAME_UPDATE.
 */
using UnityEngine;

using DG.Tweening;

using TMPro;

public class GameCountdownScreen : View {
    //VARIABLES
    public TextMeshProUGUI m_textMeshPro;

    private int m_time;
    private float m_countdownTimer;

    //METHODS
    public override void open() {
        m_time = 3;
        m_countdownTimer = 1f;
        punchText();
    }
    public override void update(float p_delta) {
        m_countdownTimer -= p_delta;
        if(m_countdownTimer <= 0f) {
            m_time -= 1;
            m_countdownTimer = 1f;
            // After three one-second ticks, m_time reaches 0 and the state changes, so "0" is
            // never displayed.
            if(m_time <= 0) {
                m_stateController.changeState(StateDefinition.GAME_UPDATE);
            }
            else {
                punchText();
            }
        }
    }

    private void punchText() {
        m_textMeshPro.text = m_time.ToString();
        m_textMeshPro.rectTransform.DOPunchScale(Vector3.up, 0.25f, 2, 1f);
    }
}
