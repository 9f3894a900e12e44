/*
 * Popup that reveals a charm reward and records it in the player's charm state. When the charm is
 * already owned, it converts the charm into an ectoplasm amount that giveEctoplasm grants later.
 * setCharm must run first: it updates and saves the state, fills the charm view and titles, and
 * sets the amount. For a non-duplicate the amount stays 0, so a later giveEctoplasm does nothing.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CharmRewardPopup: ViewComponent
{
    public TextMeshProUGUI m_title; // CHARM OBTAINED? / NEW CHARM OBTAINED!/ DUPLICATE CHARM OBTAINED
    public CharmView m_charmView;
    public RectTransform m_charmIconView;


    public GameObject m_charmDescription;
    public CanvasGroup m_ectoplasmConvertContainer;
    public RectTransform m_ectoplasmRect;
    public GameObject m_ectoplasmWarning;
    public TextMeshProUGUI m_ectoplasmConverted;

    private int m_ectoplasmToGive = 0;

    public override void Initialize()
    {
        base.Initialize();
        m_charmView.Initialize();
    }

    public void setCharm(string p_charmKey, bool obtained = false)
    {
        bool isDuplicate = false;
        m_ectoplasmToGive = 0;
        PlayerData playerData = m_dataController.playerData;
        CharmState state = playerData.charmData.GetCharmState(p_charmKey);
        GameDataEditor.GDECharmData gdeCharmData = new GameDataEditor.GDECharmData(p_charmKey);
        // obtained is taken from the charm's rarity and is true only for SECRET charms, whatever
        // the caller passed.
        obtained = gdeCharmData.rarity.Equals("SECRET");

        // A charm is a duplicate in two cases: a non-secret charm that is already revealed (hidden
        // is false), or a secret charm that is already purchased.
        if (!obtained && !state.hidden)
        {
            isDuplicate = true;
        }

        if (obtained && state.purchased)
        {
            isDuplicate = true;
        }

        // A secret charm that is not yet purchased is reported to the journal controller before
        // its state is marked purchased below.
        if (!state.purchased && obtained)
        {
            journalController.OnPurchasedCharm(p_charmKey);
        }

        state.hidden = false;
        state.purchased = state.purchased || obtained;

        m_charmView.setCharm(gdeCharmData);

        if (state.isNew)
        {
            m_title.text = "NEW CHARM OBTAINED!";
        }

        if (isDuplicate)
        {
            m_title.text = "DUPLICATE CHARM FOUND";
            // The price is integer-divided by 5 and then clamped: a price of 1000 gives 200, a
            // price of 300 gives 60, which is raised to 100, and a price of 5000 gives 1000, which
            // is capped at 400.
            m_ectoplasmToGive = Mathf.Clamp((m_charmView.charmData.price / 5), 100, 400);
            m_charmDescription.SetActive(false);
            m_ectoplasmWarning.SetActive(true);

            m_ectoplasmConverted.text = string.Format("+{0}", m_ectoplasmToGive.ToString("N0"));
            TextMeshProUGUI description = m_ectoplasmWarning.GetComponent<TextMeshProUGUI>();
            if (description)
            {
                description.text = "<color=#EB4747>Duplicate charms are automatically converted to</color> <color=#36CD70>ectoplasm.</color>";
            }
            // Slides the charm icon to x -28 over 0.5s, then fades the conversion panel in over
            // 0.5s.
            Sequence anim = DOTween.Sequence();
            anim.Append(m_charmIconView.DOAnchorPosX(-28f, 0.5f));
            anim.Append(m_ectoplasmConvertContainer.DOFade(1f, 0.5f));
        }
        m_dataController.Save();


    }
    public void giveEctoplasm()
    {

        if (m_ectoplasmToGive <= 0)
        {
            return;
        }

        // Grants the amount, then looks for a counter to animate: the in-game HUD first, then the
        // main menu HUD, then any counter in the scene. The flow plays only if a counter is found
        // and is active.
        m_economyController.giveEcoplasmCurrency(m_ectoplasmToGive, "duplicate_charm");

        EctoplasmCounterView ectoplasmCounter = null;
        var gameHud = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD);
        var mainMenuHud = m_viewController.getView<MainMenuHud>(ViewDefinition.MAIN_MENU_HUD);

        if (gameHud != null)
        {
            ectoplasmCounter = gameHud.m_playerCounterView.GetComponentInChildren<EctoplasmCounterView>();
        }
        else if (mainMenuHud != null)
        {
            ectoplasmCounter = mainMenuHud.m_ectoplasmCounterView;
        }
        else
        {
            ectoplasmCounter = FindObjectOfType<EctoplasmCounterView>();
        }

        if (ectoplasmCounter != null && TomUtils.isActive(ectoplasmCounter))
        {
            ectoplasmCounter.createRewardFlow(m_ectoplasmToGive, m_dataController.playerData.ectoplasm, m_ectoplasmRect, true);
        }

        m_dataController.Save();
    }


}
