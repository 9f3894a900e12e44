using System;

[Serializable]
public class GhostGiftData
{
	//the key that opens the ghost gift, bought once in the store
	public bool keyObtained;
}
