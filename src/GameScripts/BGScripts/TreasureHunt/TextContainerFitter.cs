/*
 * Sets a target rect's height each frame from the line count of the attached TextMeshPro text,
 * kept between minHeight and maxHeight.
 */
using TMPro;
using UnityEngine;
[RequireComponent(typeof(TextMeshProUGUI))]
public class TextContainerFitter : MonoBehaviour
{
    public RectTransform resizeRect;

    public float minHeight = 10f;
    public float maxHeight = 1000f;

    public float lineSize = 10f;
    private TextMeshProUGUI text;
    private float cacheHeight = 0f;

    // Start is called before the first frame update
    public void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    public void Update()
    {
        // For example, 5 lines at lineSize 10 give 50, 0 lines are raised to 10, and 200 lines are
        // capped at 1000.
        float height = text.textInfo.lineCount * lineSize;
        float newHeight = Mathf.Clamp(height, minHeight, maxHeight);
        // sizeDelta is assigned only when the clamped height differs from the last one applied;
        // because cacheHeight starts at 0, the first frame applies whenever minHeight is above 0.
        if (cacheHeight < newHeight || cacheHeight > newHeight)
        {
            resizeRect.sizeDelta = new Vector2(resizeRect.sizeDelta.x, newHeight);
            cacheHeight = newHeight;
        }
    }
}
