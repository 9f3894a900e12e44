/*
 * Serializable account record holding login details, a PlayFab id, per-platform device ids and
 * flags; the constructor sets every string field to empty rather than null.
 */
using System;

[Serializable]
public class SolvavanAccountData
{
	public string username;
	public string email;
	public string password;
	public string playFabId;
	public string androidDeviceId;
	public string iosDeviceId;

	public bool developer;
	//the last save was made without internet
	public bool offlineProgress;
	public bool promptedForSolvavanAccount;

	public SolvavanAccountData()
	{
		username = string.Empty;
		email = string.Empty;
		password = string.Empty;
		playFabId = string.Empty;
		androidDeviceId = string.Empty;
		iosDeviceId = string.Empty;
	}
}
