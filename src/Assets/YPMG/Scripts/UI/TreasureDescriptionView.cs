/*
 * Shows the details of one treasure and a take button for it. setTreasure fills the icon, name and
 * description, picks candy or curse sprites, and shows the take button that matches treasureType.
 * It also shows an extra icon when the game state reports that the treasure's effect has been
 * applied. Pressing either take button hides both buttons and then raises
 * treasureTakePressedAction for the owner to handle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameDataEditor;
using PowerTools;
using DG.Tweening;

public class TreasureDescriptionView : ViewComponent
{	
	public Image m_icon;
	public TextMeshProUGUI m_nameLabel;
	public TextMeshProUGUI m_descriptionLabel;
	public Image m_container;
	public Image m_decoration;

	/// <summary>
	/// There is one take button per treasure type. setTreasure shows at most one of them, and
	/// OnTreasureTake hides both.
	/// </summary>
	public Button m_treasureTakeButtonCandies;
	public Button m_treasureTakeButtonCurses;

    public Sprite m_candyContainerSprite;
    public Sprite m_curseContainerSprite;

    public Sprite m_candyDecoration;
    public Sprite m_curseDecoration;

    public GameObject maltoseEffectAppliedIcon;

    // Private
    private GDETreasureData m_treasureData;

	/*============================================================================*/
	/* PROPERTIES                                                                 */
	/*============================================================================*/

    public System.Action treasureTakePressedAction = delegate { };

	/*============================================================================*/
	/* ACCESSORS                                                                  */
	/*============================================================================*/

	public GDETreasureData treasureData { get { return m_treasureData; } }

	/*============================================================================*/
	/* PUBLIC                                                                     */
	/*============================================================================*/

    public void Start()
	{
        // Unity runs Start before this component's first update. If setTreasure is called earlier
        // than that, this line hides the applied-effect icon that setTreasure showed.
        maltoseEffectAppliedIcon.SetActive(false);

        // Both buttons share one handler, because the type only changes the button's look and not
        // what pressing it means.
        m_treasureTakeButtonCandies.onClick.AddListener(this.OnTreasureTake);
		m_treasureTakeButtonCurses.onClick.AddListener(this.OnTreasureTake);
	}

	public void setTreasure(GDETreasureData p_treasureData)
	{
		m_treasureData = p_treasureData;

		// The type strings are compared exactly. A type other than "CANDY" or "CURSE" leaves both
		// take buttons hidden.
		TomUtils.SetActive(m_treasureTakeButtonCandies, m_treasureData.treasureType == "CANDY");
		TomUtils.SetActive(m_treasureTakeButtonCurses, m_treasureData.treasureType == "CURSE");

		m_icon.sprite = ResourceManager.GetIcon(m_treasureData.icon);
        m_nameLabel.text = m_treasureData.name.ToUpper();
        m_descriptionLabel.text = m_treasureData.description;

        // Any type other than "CANDY" falls through to the curse sprites.
        m_container.sprite = m_treasureData.treasureType == "CANDY" ? m_candyContainerSprite : m_curseContainerSprite;
        m_decoration.sprite = m_treasureData.treasureType == "CANDY" ? m_candyDecoration : m_curseDecoration;

        // Check effect
        if(m_gameController.gameState.HasEffectBeenApplied(m_treasureData.Key)) {
            maltoseEffectAppliedIcon.SetActive(true);
        } else {
            maltoseEffectAppliedIcon.SetActive(false);
        }
    }

	/*============================================================================*/
	/* EVENTS                                                                     */
	/*============================================================================*/

	private void OnTreasureTake() 
    {
		// The buttons are hidden before the action is raised, so a second press cannot send the
		// action twice. They reappear only on the next setTreasure call.
		TomUtils.SetActive(m_treasureTakeButtonCandies, false);
		TomUtils.SetActive(m_treasureTakeButtonCurses, false);
		
		// forward event
		treasureTakePressedAction();
	}
}
