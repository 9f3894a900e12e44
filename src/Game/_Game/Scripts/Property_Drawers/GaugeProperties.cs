/*
 * Two serializable data holders for gauge and meter visuals, set in the inspector. They have no
 * logic.
 */
using GameDataEditor;
using UnityEngine;

[System.Serializable]
public class GaugeProperties 
{
    public string gaugeName;
    public Sprite gaugeBar;
    public UISpriteFont numberLabel;
    public TMPro.TextMeshProUGUI gaugeLabel;
    public bool meterActive;
 
}

[System.Serializable]
public class MeterProperties
{
    public Sprite meterSprite;
    public GameObject meterIcon;
}
