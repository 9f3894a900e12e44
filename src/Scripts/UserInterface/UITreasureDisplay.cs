/*
 * Shows one treasure's icon on a button and reports clicks through selectAction. init stores the
 * key, loads the treasure's data to choose its icon, and shows the icon. While disable keeps the
 * icon hidden, clicks raise no event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITreasureDisplay : MonoBehaviour
{
    [SerializeField]
    private Image treasureIcon = null;

    /// <summary>
    /// Starts with an empty delegate, so Invoke needs no null check when nothing has subscribed.
    /// </summary>
    public event Action<UITreasureDisplay> selectAction = delegate { };

    private string m_treasureKey;

    public string Key {
        get { return m_treasureKey; }
    }

    public void init(string treasureKey)
    {
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnSelected);
        m_treasureKey = treasureKey;
        GameDataEditor.GDETreasureData m_treasureData = new GameDataEditor.GDETreasureData(m_treasureKey);
        treasureIcon.sprite = ResourceManager.GetIcon(m_treasureData.icon);
        treasureIcon.enabled = true; 
    }

    public void disable()
    {
        treasureIcon.enabled = false;
    }

    public void OnSelected()
    {
        if (treasureIcon.enabled) {
            selectAction.Invoke(this);
		}
    }
}
