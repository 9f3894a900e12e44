/*
 * Drives screen-level feedback. Camera shake and tremble go to the GameScreen controller, with iOS
 * haptics on strong shakes, and circle transitions go to the transition controller. It also runs
 * full-screen flash, fade and blend overlays tweened with DOTween, switches camera filter
 * components, shows pooled heart-value popups and runs a hit-stop that freezes game time.
 * Initialize must run before the other methods, since it looks up GameScreen, builds the filter
 * lookup and collects the popups; OnApplicationStart then sizes the peppermint background from the
 * camera. Overlays are driven through CanvasGroup alpha or Image color, and m_flashTween is the
 * one tween held in a field, so a new flash can end the previous one.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

public class EffectsController : CnCController 
{
	/// <summary>
	/// Optional extra data for PlayScreenEffect; only point is read there, and only for BLUR_FOCUS,
	/// where it becomes the blur centre.
	/// </summary>
	public class ScreenEffectParams
	{
		public float amount;
		public Vector2 point;
	}
	/// <summary>
	/// Each value is mapped to one filter component in m_cameraFilterEffects, and the component's
	/// enabled flag is what turns the effect on or off.
	/// </summary>
	public enum ScreenEffect
	{
		HEAT,
		BLUR_FOCUS,
		PIXELATION
	}

	/// <summary>
	/// Scales every ScreenShake force before it reaches GameScreen and before the haptic thresholds
	/// are compared.
	/// </summary>
	public float screenShakeMultiplier;

	public CanvasGroup flashCanvas;
	public Image flashImage;

    public CanvasGroup blendCanvas;
	public Image blendImage;

    public CanvasGroup blendCanvasUnderlay;
    public Image blendImageUnderlay;

    public CanvasGroup flashCanvasHitEffect;

	public RectTransform healthValueCanvas; //This is where effects like heart sprite anim yadda yadda are

	public CanvasGroup frontCanvas;
	public Image frontImage;

	[Space()]
	[Header("Screen Effects")]
	public CameraFilterPack_Distortion_Wave_Horizontal heat;
	public CameraFilterPack_Pixel_Pixelisation pixelation;
	public CameraFilterPack_Blur_Focus blurFocus;
	public ScanlinesEffect scanlines;

	GameScreen m_gameScreen;

	Dictionary<ScreenEffect, MonoBehaviour> m_cameraFilterEffects;
	Tweener m_flashTween;

	/// <summary>
	/// Filled from the children of healthValueCanvas and reused by SpawnHealthEffects whenever an
	/// entry reports ready.
	/// </summary>
	List<HealthValueEffect> m_healthValueEffects;

	[Space()]
    [Header("Peppermint")]
    public WavySprite m_peppermintWavyBackground; 
    
    public override void Initialize() 
	{
		base.Initialize();

		m_gameScreen = m_controller.GetController<GameScreen>();
		m_cameraFilterEffects = new Dictionary<ScreenEffect, MonoBehaviour>() {
			{ScreenEffect.HEAT, heat},
			{ScreenEffect.BLUR_FOCUS, blurFocus},
			{ScreenEffect.PIXELATION, pixelation}
		};

		// Overlays start hidden and StopAllScreenEffects turns every filter off; it must follow
		// the dictionary setup above, since it iterates that dictionary.
		flashCanvas.alpha = 0;
		flashCanvasHitEffect.alpha = 0;
		StopAllScreenEffects();

		m_healthValueEffects = new List<HealthValueEffect>();
		// Every child of healthValueCanvas must carry a HealthValueEffect, or effect.Initialize is
		// called on a null result.
		for(int i = 0; i < healthValueCanvas.childCount; i++) {
			HealthValueEffect effect = healthValueCanvas.GetChild(i).GetComponent<HealthValueEffect>();
			effect.Initialize();
			m_healthValueEffects.Add(effect);
		}
	}

    public override void OnApplicationStart() {
        base.OnApplicationStart();
        // orthographicSize is half the view height, so this puts the background at the bottom edge
        // of the view, shifted by worldOffset, and scales it to the full view height; size 5 gives
        // y = -5 + worldOffset and scale 10.
        m_peppermintWavyBackground.transform.position = new Vector2(0, -m_gameScreen.cam.orthographicSize + m_viewController.worldOffset);
        m_peppermintWavyBackground.transform.localScale = Vector3.one * (m_gameScreen.cam.orthographicSize * 2f);
        m_peppermintWavyBackground.SetActive(false);
		scanlines.enabled = m_dataController.playerData.settings.scanlines;
    }


	public void ScreenTremble(int p_maxPixelDisplacement, float p_timeUntilDecay)
	{
		m_gameScreen.tremble(p_maxPixelDisplacement, p_timeUntilDecay);
	}

	public void ScreenShake(float p_force = 1f)
	{
		// Example: multiplier 2 and force 0.75 give 1.5, which shakes at 1.5 and picks the medium
		// haptic below.
		p_force *= screenShakeMultiplier;
		m_gameScreen.shake(p_force);

		if(Application.platform == RuntimePlatform.IPhonePlayer){

            // Thresholds are checked from strongest down; a scaled force under 0.5 shakes the
            // screen but plays no haptic.
            if(p_force >= 2f){
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
            }else if(p_force >= 1f){
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            }else if(p_force >= 0.5f){
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
            }


        }

	}

    public void ButtonDown(){
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Success);
    }

    #region Screen Effects

	public void PlayScreenEffect(ScreenEffect p_effect, ScreenEffectParams param = null)
	{
		// An enum value without an entry is ignored; Initialize adds all three.
		if(m_cameraFilterEffects.ContainsKey(p_effect)) {
			m_cameraFilterEffects[p_effect].enabled = true;
		}

		if(param != null)
		{
			// Only the blur reads param, and it sets the centre after enabling the filter; other
			// effects ignore param.
			if(p_effect == ScreenEffect.BLUR_FOCUS)
			{
				CameraFilterPack_Blur_Focus effect = m_cameraFilterEffects[p_effect] as CameraFilterPack_Blur_Focus;
				effect.CenterX = param.point.x;
				effect.CenterY = param.point.y;
			}
		}
	}

	public void StopScreenEffect(ScreenEffect p_effect)
	{
		if(m_cameraFilterEffects.ContainsKey(p_effect)) {
			m_cameraFilterEffects[p_effect].enabled = false;
		}
	}

	/// <summary>
	/// Returns null both when the key is missing and when the component is not of type T, because
	/// of the as cast.
	/// </summary>
	public T GetScreenEffect<T>(ScreenEffect p_effect) where T : MonoBehaviour
	{
		if(m_cameraFilterEffects.ContainsKey(p_effect)) {
			return m_cameraFilterEffects[p_effect] as T;
		}
		return null;
	}

	public void ScreenFlash(int times = 3, Color color = default(Color))
	{
		// Kill(true) completes the running flash before it is removed, so the old fade finishes
		// before alpha is set back to 1.
		if(m_flashTween != null && m_flashTween.IsActive()) {
			m_flashTween.Kill(true);
		}

		// default(Color) is transparent black, so omitting the argument or passing that value
		// gives white; transparent black cannot be requested.
		if(color == default(Color)) {
			color = Color.white;
		}
		
		flashCanvas.alpha = 1;
		flashImage.color = color;
		// Each loop fades alpha from 1 to 0 over 0.2 s and restarts at 1, so times = 3 gives three
		// blinks over 0.6 s.
		m_flashTween = flashCanvas.DOFade(0f, 0.2f).SetLoops(times);
	}

	public void startPeppermintEffects()
	{
		m_peppermintWavyBackground.tint = new Color(1, 1, 1, 0);

		m_peppermintWavyBackground.SetActive(true);
		// Color is a struct, so the tween changes this local copy and OnUpdate writes it back each
		// frame, fading alpha from 0 to 0.8 over one second.
		Color color = m_peppermintWavyBackground.tint;
		DOTween.To(() => color.a, x=> color.a = x, 0.8f, 1)
				.OnUpdate(()=>{
            		m_peppermintWavyBackground.tint = color;
				})	
				;
	}


	public void stopPeppermintEffects()
	{
		Color color = m_peppermintWavyBackground.tint;
		// Fades from the current alpha to 0 over one second, then deactivates the background.
		DOTween.To(() => color.a, x=> color.a = x, 0, 1)
				.OnUpdate(()=>{
            		m_peppermintWavyBackground.tint = color;
				})	
				.OnComplete(() => {
					m_peppermintWavyBackground.SetActive(false);	
				});
	}

	public void ScreenFadeFront(Color color,float alpha=1f, float duration = 1f)
	{
		frontImage.color = color;
		frontCanvas.DOFade(alpha, duration);
	}

	/// <summary>
	/// Changes only flashCanvas, which ScreenFlash, ScreenFade and ScreenFlashInstant use;
	/// ResetScreenFadeSorting restores layer "UI", order 0.
	/// </summary>
	public void SetScreenFadeSorting(string p_sortingLayer, int p_sortingOrder)
	{
		flashCanvas.GetComponent<Canvas>().sortingLayerName = p_sortingLayer;
		flashCanvas.GetComponent<Canvas>().sortingOrder = p_sortingOrder;
	}	

	public void ResetScreenFadeSorting()
	{
		SetScreenFadeSorting("UI", 0);
	}	

	/// <summary>
	/// This tween is not stored in m_flashTween, so a later ScreenFlash does not kill it.
	/// </summary>
	public void ScreenFade(Color color, float alpha = 1f, float duration = 1f) {
		flashImage.color = color;
		flashCanvas.DOFade(alpha, duration);
	}

    /// <summary>
    /// Shows the underlay at full alpha at once; RemoveBlendModeFadeUnderlay hides it again.
    /// </summary>
    public void ScreenFlashInstantUnderlay(Color color, BlendModes.BlendMode blend = BlendModes.BlendMode.Normal){
        blendCanvasUnderlay.alpha = 1;
        blendImageUnderlay.color = color;
        BlendModes.BlendModeEffect blendMode = blendImageUnderlay.GetComponent<BlendModes.BlendModeEffect>();
        blendMode.BlendMode = blend;
    }

    public void ScreenFlashInstant(Color color)
	{
		flashImage.color = color;
		flashCanvas.alpha = 1;
	}


	public void StopScreenFlash()
	{
		flashCanvas.alpha = 0;
	}

	public void ScreenFlashHitEffect()
	{
		flashCanvasHitEffect.alpha = 1;
		flashCanvasHitEffect.DOFade(0, 0.18f);
	}

	public void StopScreenFlashHitEffect()
	{
		flashCanvasHitEffect.alpha = 0;
	}

	/// <summary>
	/// Leaves flashCanvas and the hit-effect overlay as they are; it turns off the filters, clears
	/// the blend image colour and zeroes the underlay alpha.
	/// </summary>
	public void StopAllScreenEffects()
	{
		foreach(var item in m_cameraFilterEffects)
		{
			item.Value.enabled = false;
		}

		RemoveBlendMode();
        RemoveBlendModeFadeUnderlay();
	}
	#endregion

	

	public void SpawnHealthEffects(int p_value, bool p_regular)
	{
		// Takes the first ready popup; if none is free, the request is dropped.
		HealthValueEffect healthValueEffect = m_healthValueEffects.Find(x => x.ready);
		if(!healthValueEffect) {
			return;
		}

		Vector2 offset = new Vector2(0, 0.5f);
		// The player pivot's world position, raised half a unit and multiplied by pixelsPerUnit,
		// becomes the anchored position in pixels; pivot (1, 2) at 32 pixels per unit gives (32,
		// 80).
		healthValueEffect.rect.anchoredPosition = (Vector2)m_gameController.player.m_pivot.position + offset;
		healthValueEffect.rect.anchoredPosition *= m_viewController.pixelsPerUnit;
		if(p_regular) {
			healthValueEffect.animateHeartPoints(p_value);
		} else {
			healthValueEffect.animateSoulHeartPoints(p_value);
		}
	}

	public void CloseBlackCircleInRadius(Vector2 p_point, float p_duration, float p_radius)
	{
		m_transitionController.close(p_point, p_duration, p_radius);
	}

	public void CloseBlackCircleNoReset(Vector2 p_point, float p_duration, Ease p_ease)
	{
		// Passes a radius of 0, unlike CloseBlackCircleInRadius, which takes the radius from the
		// caller.
		m_transitionController.closeNoReset(p_point, p_duration, 0, p_ease);
	}

	public void OpenBlackCircle(Vector2 p_point, float p_duration)
	{
		m_transitionController.open(p_point, p_duration);
	}

	public void EnableBlackOverlay()
	{
		m_transitionController.setupOverlay();
	}

	public void DisableBlackOverlay()
	{
		m_transitionController.deactivateOverlay();
	}

	/// <summary>
	/// Fades the image's own alpha from p_fadeFrom to p_fadeTo while blendCanvas alpha is left as
	/// it is; RemoveBlendMode clears the image to Color.clear.
	/// </summary>
	public void BlendModeFade(Color color, BlendModes.BlendMode blendMode, float p_fadeFrom, float p_fadeTo, float p_duration)
	{
		color.a = p_fadeFrom;
        blendImage.color = color;
        BlendModes.BlendModeEffect blendEffect = blendImage.GetComponent<BlendModes.BlendModeEffect>();
        blendEffect.BlendMode = blendMode;
		blendImage.DOFade(p_fadeTo, p_duration);
	}

	public void RemoveBlendMode()
	{
		blendImage.color = Color.clear;
	}

    /// <summary>
    /// Unlike BlendModeFade, this fades the CanvasGroup alpha, while the image keeps the alpha
    /// given in color.
    /// </summary>
    public void BlendModeFadeUnderlay(Color color, BlendModes.BlendMode blendMode, float p_fadeFrom = 0f, float p_fadeTo = 1f, float p_duration = 1f)
    {
		blendImageUnderlay.color = color;
        BlendModes.BlendModeEffect blendEffect = blendImageUnderlay.GetComponent<BlendModes.BlendModeEffect>();
        blendEffect.BlendMode = blendMode;
		blendCanvasUnderlay.alpha = p_fadeFrom;
        blendCanvasUnderlay.DOFade(p_fadeTo, p_duration);
    }

	public void RemoveBlendModeFadeUnderlay()
    {
		blendCanvasUnderlay.alpha = 0;
    }



    /// <summary>
    /// Hit Stops the world and does a heavy shake
    /// </summary>
    /// <param name="m_stopDuration">M_stop duration.</param>
    /// <param name="m_shakeForce">M_shake force.</param>
    public void HitStopWithScreenShake(float m_stopDuration, float m_shakeForce)
    {
        StartCoroutine(DoHitStopWithScreenShake(m_stopDuration, m_shakeForce));    
    }

    /// <summary>
    /// Shakes first, then sets GameTime.timeScale to 0 for m_stopDuration and back to 1, not to
    /// whatever value was set before.
    /// </summary>
    IEnumerator DoHitStopWithScreenShake(float m_stopDuration, float m_shakeForce){

        ScreenShake(m_shakeForce);
        GameTime.timeScale = 0;
        yield return new WaitForSeconds(m_stopDuration);
        GameTime.timeScale = 1;

    }
    
}
