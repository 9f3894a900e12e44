using System;

/// <summary>
/// Key fields start empty, not null, so a new gift holds no item.
/// </summary>
[Serializable]
public class GiftContents
{
	public int souls;
	public int ectoplasm;
	//keys of a flashlight, a charm and a store item, empty for none
	public string flashlight = string.Empty;
	public string charm = string.Empty;
	public string iap = string.Empty;
}
