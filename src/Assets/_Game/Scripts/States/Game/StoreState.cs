/*
 * Opens the in-app purchase screen. Exit closes it and returns to FLASHLIGHT_SELECT; a purchase
 * shows an overlay and passes the product id to EasyMobile.
 */
using Solvavan9.Scripting.States;

public class StoreState : CnCState
{
    private IAPScreen m_iapScreen;

    public override void enter()
    {
        m_iapScreen = m_viewController.open<IAPScreen>(ViewDefinition.IAP_SCREEN);
        m_iapScreen.exitButtonAction += OnExitButton;
    }

    public override void exit()
    {
    }

    private void OnExitButton()
    {
        m_iapScreen.exitButtonAction -= OnExitButton;
        m_viewController.close(ViewDefinition.IAP_SCREEN);
        m_stateController.changeState(StateDefinition.FLASHLIGHT_SELECT);
    }

    /// <summary>
    /// The overlay is shown before the purchase call; nothing in this class hides it again.
    /// </summary>
    public void OnPurchaseButtonPressed(string p_iap)
    {
        m_iapScreen.showOverlay();
        EasyMobile.InAppPurchasing.Purchase(p_iap);
    }
}
