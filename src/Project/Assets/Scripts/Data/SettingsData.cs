/*
 * Player options; a new instance has music, sound and scanlines on and the timer hidden.
 */
using System;

[Serializable]
public class SettingsData
{
	public bool musicEnabled;
	public bool soundEnabled;
	public bool displayTimer;
	public bool scanlines;

	public SettingsData()
	{
		musicEnabled = true;
		soundEnabled = true;
		displayTimer = false;
		scanlines = true;
	}
}
