/*
 * Serializable record holding a single flag, keyObtained, which defaults to false.
 */
using System;

[Serializable]
public class GhostGiftData
{
	public bool keyObtained;
}
