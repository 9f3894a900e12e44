/*
 * Runs a selectable toggle that shows an overlay while it is on, and on each switch-on plays a
 * click, a squash-and-stretch animation and raises ToggledOn with its key and sibling index.
 * Initialize must run first: it hides the overlay, caches the Toggle and hooks the value-changed
 * listener. SetKey gives the key that ToggledOn reports.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class SelectToggle : ViewComponent
{
	[HideInInspector]
	public Toggle toggle;

    public GameObject selectedOverlay;

    private string key;

    /// <summary>
    /// Starts with an empty handler, so Invoke never runs on a null delegate even with no
    /// subscribers.
    /// </summary>
    public event Action<string, int> ToggledOn = (string a, int b) => { return; };

    public string Key => key;

    private Tweener tween;

    private Sequence sequence;

    public override void Initialize()
    {
        base.Initialize();
        selectedOverlay.SetActive(false);
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(new UnityAction<bool>(OnValueChanged));
    }

    public void SetKey(string _key)
    { 
        key = _key;
    }

    private void OnValueChanged(bool isOn)
    {
        // The overlay follows both on and off, but only switching on animates and notifies.
        selectedOverlay.SetActive(isOn);
        if (isOn)
        {
            Animate();
            ToggledOn.Invoke(key, transform.GetSiblingIndex());
        }
    }

    private void Animate()
	{
        AudioController.Play("click");
        // Stops any tween or sequence still running, so fast repeated toggles do not stack scale
        // animations.
        TweenUtility.Kill(tween, true);
        TweenUtility.Kill(sequence, true);

        float firstHalfLength = 0.25f;
        float firstHalfEscalationAmount = 0.1f;
        float secondHalfEscalationAmount = 0.5f;

        sequence = DOTween.Sequence();
        // The first step stretches X to 1.25 and squashes Y to 0.75 together over 0.1s (Y is
        // inserted at time 0).
        sequence.Append(rect.DOScaleX(1f + firstHalfLength, firstHalfEscalationAmount).SetEase(Ease.OutBack));
        sequence.Insert(0f, rect.DOScaleY(1f - firstHalfLength, firstHalfEscalationAmount).SetEase(Ease.OutBack));
        // The second step returns both axes to 1 over 0.5s, with Y inserted at 0.1s so it starts
        // together with X.
        sequence.Append(rect.DOScaleX(1f, secondHalfEscalationAmount).SetEase(Ease.OutElastic));
        sequence.Insert(firstHalfEscalationAmount, rect.DOScaleY(1f, secondHalfEscalationAmount).SetEase(Ease.OutElastic));

    }
}
