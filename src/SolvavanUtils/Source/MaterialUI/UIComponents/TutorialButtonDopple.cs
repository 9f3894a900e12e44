using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialButtonDopple : ViewComponent 
{
	public Button m_doppleButton;
	public Toggle m_doppleToggle;
	public Animator m_finger;
	/// <summary>
	/// This is the value passed to the target toggle's onValueChanged listeners. The owner sets it
	/// before each use.
	/// </summary>
	public bool m_toggleValue;

	private Button m_button;

	/*============================================================================*/
	/* PROPERTIES                                                                 */
	/*============================================================================*/

	public System.Action clickedAction = delegate{};

	/*============================================================================*/
	/* PUBLIC                                                                     */
	/*============================================================================*/

	public override void Initialize()
	{
		// init
		base.Initialize();

		// component references	
		m_button = GetComponent<Button>();

		// listeners
		m_button.onClick.AddListener(OnClick);
	}

	public void setupDopple()
	{
		if (m_doppleButton) {
			// A Unity object reference tests false when it is unassigned or destroyed. If both
			// targets are set, the toggle's position wins because it is assigned last.
			rect.position = m_doppleButton.transform.position;
		}

		if (m_doppleToggle) {
			rect.position = m_doppleToggle.transform.position;
		}

		if (m_finger) {
			m_finger.Play("UpAndDown");
		}
	}

	/*============================================================================*/
	/* EVENTS                                                                     */
	/*============================================================================*/

	private void OnClick() 
    {
		// Invoking onClick runs the target's listeners without a visual press.
		if (m_doppleButton) 
			m_doppleButton.onClick.Invoke();

		// Invoking onValueChanged runs the toggle's listeners with m_toggleValue but does not
		// change the toggle's own isOn.
		if (m_doppleToggle) 
			m_doppleToggle.onValueChanged.Invoke(m_toggleValue);

		clickedAction();
	}
}
