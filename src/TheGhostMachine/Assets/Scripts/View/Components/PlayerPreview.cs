/*
 * A ViewComponent whose only member is a constructor that calls the base constructor.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PlayerPreview : ViewComponent
{
    public PlayerPreview() : base()
    {
    }
}
