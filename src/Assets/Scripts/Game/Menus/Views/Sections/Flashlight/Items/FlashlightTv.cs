/*
 * Previews the player sprite running with a flashlight prefab attached. Initialize must run first
 * to find the player's SpriteAnimation. setFlashlight replaces any previous prefab with one loaded
 * from "Prefabs/Flashlights/" plus the record's prefab name. It parents the prefab to the player
 * at the origin, applies the record and upgrade level, and moves both onto the "UI" sorting layer.
 * Update advances the flashlight and its shadow each frame.
 */
using UnityEngine;
using GameDataEditor;

public class FlashlightTv : ViewComponent {

    public Transform m_playerPreview;

    private SpriteAnimation m_playerAnimator;
    public SpriteAnimation playerAnimator { get { return m_playerAnimator; } }


    private FlashlightEntity m_flashlight;

    public override void Initialize() {
        base.Initialize();

        m_playerAnimator = m_playerPreview.GetComponentInChildren<SpriteAnimation>();
    }

    public void setPlayerEnabled(bool p_enabled) {
        // The flashlight takes the player's sorting layer and order so both draw together.
        string sortingLayer = p_enabled ? "UI" : "Default";
        m_playerAnimator.renderer.sortingLayerName = sortingLayer;
        // Unity's bool test on the component is false when it is missing or already destroyed.
        if(m_flashlight) {
            m_flashlight.setSortingLayer(sortingLayer);
            m_flashlight.setSortingOrder(m_playerAnimator.renderer.sortingOrder);
        }
    }

    public void setFlashlight(GDEFlashlightData p_flashlightData, int p_upgradeLevel) {

        if(m_flashlight != null) {
            // Destroy is deferred, but the field is reassigned to the new flashlight below.
            Destroy(m_flashlight.gameObject);
        }

        m_playerAnimator.Play("run");

        GameObject g_flashlight = Instantiate(Resources.Load<GameObject>("Prefabs/Flashlights/" + p_flashlightData.prefab));
        g_flashlight.transform.SetParent(m_playerAnimator.transform);
        // Local position and scale are reset after parenting so the prefab sits at the player's
        // origin at its own scale.
        g_flashlight.transform.localPosition = Vector2.zero;
        g_flashlight.transform.localScale = Vector3.one;

        m_flashlight = g_flashlight.GetComponent<FlashlightEntity>();

        m_flashlight.initialize();
        m_flashlight.setFlashlightTv(this);
        m_flashlight.applyFlashlightForPreview(p_flashlightData, p_upgradeLevel, m_playerAnimator);

        this.setPlayerEnabled(true);
    }

    private void Update() {
        if(m_flashlight) {
            m_flashlight.updateFlashlightTv(Time.deltaTime);
            m_flashlight.updateShadow(Time.deltaTime);
        }
    }
}
