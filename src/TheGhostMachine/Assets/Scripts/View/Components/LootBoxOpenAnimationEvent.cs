/*
 * Lets an Animator event call OnOpen, which raises openAction for its subscribers.
 */
using UnityEngine;

public class LootBoxOpenAnimationEvent : MonoBehaviour
{
    public event System.Action openAction = () => { };

    public void OnOpen()
    {
        openAction();
    }
}
