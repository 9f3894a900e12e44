/*
 * Fills one charm entry in a menu from editor charm data and the player's saved state for that
 * charm, then reports clicks through the selectedCharm event. setCharm does all the work in one
 * pass. It looks up the state by the data's key and sets the name, description and icon, masking
 * them while the charm is hidden. It then picks the normal or rare CP badge, shows the lock and
 * rebuilds the upgrade stars. Every widget reference is optional and is skipped when unassigned.
 */
using System;
using GameDataEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharmView : ViewComponent
{
    public TextMeshProUGUI  m_nameLabel;
    public TextMeshProUGUI  m_descriptionLabel;
    public Image            m_icon;
    public Sprite           upgradeStar;
    public Sprite           peppermintUpgradeStar;
    public GameObject       m_cpValueDisplay;
    public GameObject       m_rareCpValueDisplay;
    public TextMeshProUGUI  m_cpValueLabel;
    public TextMeshProUGUI  m_rareCpValueLabel;
    public GameObject       m_lockedIcon;
    public RectTransform    m_upgradeStarView;
    public Button           m_selectButton;

    protected GDECharmData  m_charmData;
    protected CharmState    m_charmState;

    /// <summary>
    /// Starts with an empty delegate so OnSelected can invoke it without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public event Action<CharmView>  selectedCharm = delegate { };

    public GDECharmData charmData { get { return m_charmData; } }
    public CharmState charmState { get { return m_charmState; } }

    /// <summary>
    /// The data is stored before the null checks, so charmData reflects the last call even when
    /// setup stops early; in that case the widgets keep their previous content.
    /// </summary>
    public void setCharm( GDECharmData p_charmData )
    {
        m_charmData = p_charmData;

        if ( m_charmData == null )
        {
            DebugConsole.LogFormat( "Charm data null!" );
            return;
        }

        m_charmState = m_dataController.playerData.charmData.GetCharmState( m_charmData.Key );
        if ( m_charmState == null )
        {
            DebugConsole.LogErrorFormat( "Null charm state {0}", m_charmData.Key );
            return;
        }

        if ( m_selectButton )
        {
            // Clearing first keeps repeated setCharm calls from stacking handlers, so each click
            // raises selectedCharm exactly once.
            m_selectButton.onClick.RemoveAllListeners();
            m_selectButton.onClick.AddListener( OnSelected );
        }

        if ( m_nameLabel )
        {
            // A hidden charm shows "???" regardless of its name, and a visible charm with no name
            // falls back to the same text.
            if ( m_charmState.hidden )
            {
                m_nameLabel.text = "???";
            }
            else if (String.IsNullOrEmpty(m_charmData.name))
            {
                m_nameLabel.text = "???";
            }
            else
            {
                m_nameLabel.text = m_charmData.name.ToUpper();
            }
        }

        if ( m_descriptionLabel )
        {
            if ( m_charmState.hidden )
            {
                m_descriptionLabel.text = m_charmState.getHiddenDescription();
            }
            else
            {
                m_descriptionLabel.text = m_charmState.getFormattedDescription();
            }
        }

        if ( m_icon )
        {
            if ( m_charmState.hidden )
            {
                m_icon.sprite = ResourceManager.GetIcon("mystery-charm_24x24");
            }
            else
            {
                Sprite icon = ResourceManager.GetIcon( m_charmData.icon );
                if ( icon == null )
                {
                    m_icon.sprite = ResourceManager.GetDefaultMissingIcon();
                }
                else
                {
                    m_icon.sprite = icon;
                }
            }
        }

        // The rare badge shows when level is at or below upgrades. Level 2 with 2 upgrades shows
        // the rare badge, and level 3 with 2 upgrades shows the normal one; both badges display
        // the same cp value.
        if (m_charmState.level <= m_charmState.upgrades)
        {
            if (m_cpValueDisplay)
            {
                m_cpValueDisplay.SetActive(false);
            }

            if (m_rareCpValueDisplay)
            {
                m_rareCpValueDisplay.SetActive(true);
            }

            if (m_rareCpValueLabel)
            {
                m_rareCpValueLabel.text = m_charmData.cp.ToString();
            }
        }
        else
        {
            if (m_cpValueDisplay)
            {
                m_cpValueDisplay.SetActive(true);
            }

            if (m_rareCpValueDisplay)
            {
                m_rareCpValueDisplay.SetActive(false);
            }

            if (m_cpValueLabel)
            {
                m_cpValueLabel.text = m_charmData.cp.ToString();
            }

        }
        if ( m_lockedIcon )
        {
            m_lockedIcon.SetActive( !m_charmState.purchased );
        }

        if ( m_upgradeStarView )
        {
            // This first pass hides every star slot and sets its sprite. Only the peppermint charm
            // key gets the alternate star sprite.
            for ( int i = 0; i < m_upgradeStarView.childCount; ++i )
            {
                Transform starContainer = m_upgradeStarView.GetChild( i );
                Image star = starContainer.GetChild( 0 ).GetComponent<Image>();
                star.sprite = (m_charmData.Key.Equals(GDEItemKeys.Charm_peppermintOfSouls)) ? peppermintUpgradeStar : upgradeStar;
                starContainer.SetActive( false );
            }

            // This second pass shows upgrades + 1 slots and fills star i only when i is below
            // level and the charm is purchased. With 2 upgrades and level 2, slots 0 to 2 are
            // shown and the first two are filled.
            for ( int i = 0; i < m_charmState.upgrades + 1; ++i )
            {
                Transform starContainer = m_upgradeStarView.GetChild( i );
                starContainer.SetActive( true );
                Image star = starContainer.GetChild( 0 ).GetComponent<Image>();
                star.SetActive( m_charmState.level > i && m_charmState.purchased );
            }
        }
    }

    private void OnSelected()
    {
        selectedCharm( this );
    }
}
