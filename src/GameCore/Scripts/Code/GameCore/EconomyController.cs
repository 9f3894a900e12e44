/*
 * Adjusts the soul and ectoplasm balances held in DataController's profile. Purchases subtract the
 * price and save at once, while grants only add and wait for a later Save.
 */
using UnityEngine;


public class EconomyController : CnCController
{
    public const string SOULS_CURRENCY_ID = "Soul";
    public const string ECTOPLASM_CURRENCY_ID = "Ectoplasm";

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Save is skipped during GAME_UPDATE or LOADING, or before data loads, so the deduction may
    /// stay in memory only.
    /// </summary>
    public void purchaseUsingSouls(int p_price, string p_itemType, string p_item)
    {
        PlayerData playerData = m_dataController.playerData;
        playerData.souls -= p_price;
        m_dataController.Save();
    }

    public void purchaseUsingEctoplasm(int p_price, string p_itemType, string p_item)
    {
        PlayerData playerData = m_dataController.playerData;
        playerData.ectoplasm -= p_price;
        m_dataController.Save();
    }

    public void giveSoulCurrency(int p_amount, string p_reason)
    {
        PlayerData playerData = m_dataController.playerData;
        playerData.souls += p_amount;
    }

    public void giveEcoplasmCurrency(int p_amount, string p_reason)
    {
        PlayerData playerData = m_dataController.playerData;
        playerData.ectoplasm += p_amount;
    }

    /// <summary>
    /// Goes through giveSoulCurrency, so the grant is also unsaved until the next Save.
    /// </summary>
    public void realMoneyPurchaseSouls(int p_amount)
    {
        giveSoulCurrency(p_amount, "IAP");
    }
}
