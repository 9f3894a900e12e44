/*
 * Base for reward popups. finished is always true unless a subclass overrides it.
 */
using UnityEngine;

public class RewardPopup : ViewComponent
{
    public RewardPopup() : base()
    {

    }

    public virtual bool finished
    {
        get
        {
            return true;
        }
    }
}
