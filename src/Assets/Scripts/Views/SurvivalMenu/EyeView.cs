/*
 * Animates a UI image that bobs up and down around its resting position while m_float is set.
 * dissapate instead moves the image away from a given point while it fades out over one second,
 * then calls disable to stop all motion.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EyeView : MonoBehaviour {

    Image m_image;

    /// <summary>
    /// The Image is fetched on first use and cached.
    /// </summary>
    Image image
    {
        get
        {
            if (m_image == null)
            {
                m_image = GetComponent<Image>();
            }
            return m_image;
        }
    }

    Vector2 m_originPoint;
    float m_counter;
    public bool m_float;
    bool m_dissapate;
    Vector2 m_dissaptePoint;

    public void Start()
    {
        this.m_originPoint = this.image.rectTransform.anchoredPosition;
    }

    public void enable()
    {
        this.image.DOFade(1, 0.5f);
        // The origin is re-read on each enable, so bobbing centres on the current position.
        this.m_originPoint = this.image.rectTransform.anchoredPosition;
        this.m_float = true;
        this.m_dissapate = false;
    }

    void Update () {

        if (m_float)
        {
            m_counter += Time.deltaTime;
            // The amplitude is a quarter of the height; for example, a height of 40 bobs ±10 units
            // with a period of π seconds.
            float max = this.image.rectTransform.sizeDelta.y * 0.25f;
            float speed = 2;
            float y = Mathf.Sin(m_counter * speed) * max;
            this.image.rectTransform.anchoredPosition = this.m_originPoint + (Vector2.up * y);
        }

        if (m_dissapate)
        {
            // The direction points from p_point toward this object, so the image moves away from
            // it at 5 units per second.
            Vector2 dir = (Vector2)transform.position - m_dissaptePoint;
            this.image.rectTransform.Translate(dir.normalized * 5 * Time.deltaTime);
        }
    }

    public void disable()
    {
        this.m_float = false;
        this.m_dissapate = false;
        this.image.color = new Color(1, 1, 1, 0);
    }

    public void dissapate(Vector2 p_point)
    {        
        this.m_float = false;
        this.m_dissapate = true;
        this.m_dissaptePoint = p_point;
        // When the fade completes, disable is called, which stops the movement.
        this.image.DOFade(0, 1).OnComplete(disable);
    }
}
