/*
 * Serializable record with one flag, shownCCUpdate, which defaults to false.
 */
using System;

[Serializable]
public class WhatsNewData
{
	public bool shownCCUpdate;
}
