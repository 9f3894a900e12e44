/*
 * Presents a reward inside a loot box view spawned from one of three prefabs, chosen by
 * LootBoxType. Each public setup method first creates the view, which sets m_lootBoxView, then
 * fills it with a gift, charm, flashlight or purchase reward and opens it. When the view reports
 * Collected, the screen closes it, destroys it and raises closeComplete. Closing the screen itself
 * is left to whoever handles closeComplete.
 */
using UnityEngine;
using DG.Tweening;

public class LootBoxRewardScreen : CnCView
{
    public enum LootBoxType
    {
        NORMAL = 0,
        GHOST_GIFT= 1,
        BOSS_GIFT=2,
    }

    /// <summary>
    /// Starts with an empty handler, so raising it needs no null check even when nobody has
    /// subscribed.
    /// </summary>
    public event System.Action closeComplete = () => { };

    #region prefab variables

    public CanvasGroup m_background;
    public LootBoxRewardView m_lootBoxViewPrefab;
    public LootBoxRewardView m_ghostGiftViewPrefab;
    public LootBoxRewardView m_bossGiftViewPrefab;
    #endregion prefab variables

    #region private variables
    private GiftContents m_contents;
    private LootBoxRewardView m_lootBoxView;
    #endregion private variables

    public override void open()
    {
        m_background.alpha = 0;
        m_background.DOFade(1, .5f);
    }

    /// <summary>
    /// Each enum value picks its own prefab. The copy is parented with worldPositionStays false so
    /// it takes the screen's layout, and OnCollect is hooked to its Collected event.
    /// </summary>
    private void createLootBox(LootBoxType p_lootBoxtype)
    {
        GameObject lootBoxToCreate=null;

        if (p_lootBoxtype == LootBoxType.NORMAL)
        {
            lootBoxToCreate = m_lootBoxViewPrefab.gameObject;
        }
        else if (p_lootBoxtype == LootBoxType.GHOST_GIFT)
        {
            lootBoxToCreate = m_ghostGiftViewPrefab.gameObject;
        }
        else if (p_lootBoxtype == LootBoxType.BOSS_GIFT)
        {
            lootBoxToCreate = m_bossGiftViewPrefab.gameObject;
        }

        GameObject lootBox = Instantiate(lootBoxToCreate) as GameObject;
        lootBox.transform.SetParent(transform, false);
        m_lootBoxView = lootBox.GetComponent<LootBoxRewardView>();
        m_lootBoxView.Initialize();
        m_lootBoxView.Collected += OnCollect;

    }
    public void setupLootBoxContents(GiftContents p_contents,LootBoxType p_lootBoxtype= LootBoxType.NORMAL)
    {
        createLootBox(p_lootBoxtype);
        m_lootBoxView.setupContents(p_contents);
        m_lootBoxView.open();
    }

    public void setupCharmReward(CharmState p_charmState, LootBoxType p_lootBoxtype=LootBoxType.NORMAL)
    {
        createLootBox(p_lootBoxtype);
        m_lootBoxView.setupCharmReward(p_charmState, true);
        m_lootBoxView.open();
    }

    public void setupFlashlightReward(FlashlightState p_flashlight, LootBoxType p_lootBoxtype = LootBoxType.NORMAL)
    {
        createLootBox(p_lootBoxtype);
        m_lootBoxView.setupFlashlightReward(p_flashlight, true);
        m_lootBoxView.open();
    }

    public void setupIapReward(string p_iapReward, LootBoxType p_lootBoxtype = LootBoxType.NORMAL)
    {
        createLootBox(p_lootBoxtype);
        m_lootBoxView.setupIapReward(p_iapReward, true);
        m_lootBoxView.open();
    }

    /// <summary>
    /// The handler is unsubscribed before the 0.5 s close so a repeat Collected cannot start a
    /// second close. OnCloseLootBox then runs only once the close tween completes.
    /// </summary>
    private void OnCollect()
    {
        m_lootBoxView.Collected -= OnCollect;

        m_lootBoxView.close(0.5f).OnComplete(OnCloseLootBox);
    }

    private void OnCloseLootBox()
    {
        Destroy(m_lootBoxView.gameObject);
        closeComplete();
    }

}
