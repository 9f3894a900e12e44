/*
 * Opens url with Application.OpenURL when the Button on this GameObject is clicked; the listener
 * is added in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenUrlButton : MonoBehaviour
{
    public string url = "https://twitter.com/alnerix";

    public void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(this.OnClick);
    }

    private void OnClick()
    {
        Application.OpenURL(this.url);
    }
}
