/*
 * Keeps the player's save data in step between local PlayerPrefs storage and PlayFab user data,
 * and stores the in-progress game state under two PlayerPrefs keys. On awake, load reads the local
 * save, then logs in by email when the account fields are complete or by device id otherwise. A
 * successful login either uploads the local save or merges in the cloud copy, sometimes through a
 * conflict screen. Save writes locally and queues an upload that Update sends once the throttle
 * timer runs out. dataLoaded gates Update and Save and is set once login, upload or load finishes
 * or fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDataEditor;
using PlayFab;
using PlayFab.ClientModels;

public class DataController : CnCController
{
    /// <summary>
    /// Each event starts with an empty handler, so it can be invoked without a null check even when
    /// nobody has subscribed.
    /// </summary>
    public event Action LoginSuccessful = () => { };
    public event Action LoadComplete = () => { };
    public event Action<PlayFabError> Error = (PlayFabError a) => { };

    public const string TITLE_ID = "PLAYFAB_TITLE_ID";

    /// <summary>
    /// Seconds between cloud uploads: SaveToPlayfab resets m_saveTimer to this value and Update
    /// counts it down before sending a queued save.
    /// </summary>
    protected const float PLAYER_DATA_UPDATE_LIMIT = 3f;
    protected float m_saveTimer = 0f;

    /// <summary>
    /// Used as the key for both the PlayerPrefs entry and the PlayFab user data record, so local
    /// and cloud saves share one name.
    /// </summary>
    protected const string player_data_file = "player-data-v0.66.7";

    /// <summary>
    /// SaveGameState writes the main copy here; the ALT key holds a copy from SetGameProgressDead
    /// that GetGameProgress prefers while its valid flag is set.
    /// </summary>
    protected const string GAME_STATE_DATA_FILE = "GAME_STATE_DATA";
    protected const string GAME_STATE_DATA_FILE_ALT = "GAME_STATE_DATA_ALT";

    public int iosBuildNumber;
    public string testId;
    /// <summary>
    /// When set, openLocalSave ignores any stored save and writes a fresh PlayerData.
    /// </summary>
    public bool m_resetData = false;
    public bool m_unlockAll = false;

	/// <summary>
	/// If non-empty, it is decompressed in place on awake.
	/// </summary>
	public string m_saveFile;

    public PlayerData playerData = null;
    /// <summary>
    /// Stays false until login, upload or load finishes or fails; Update and Save do nothing before
    /// then.
    /// </summary>
    [HideInInspector] public bool dataLoaded = false;
    [HideInInspector] public bool finishedCheckingForVersion = false;

    /// <summary>
    /// Set by Save and cleared by Update, so several saves inside one throttle window collapse into
    /// one upload.
    /// </summary>
    private bool m_queueSaveToServer;
    private GenericPopupChoice m_popup;

    public bool IsSignedIntoSolvavanAccount
    {
        get
        {
            // The username is only filled from a login result or CreatedAccount, so a local save
            // alone never makes this true.
            return PlayFabClientAPI.IsClientLoggedIn() && !string.IsNullOrEmpty(playerData.solvavanAccountData.username);
        }
    }

    public string GetVersionStringForDisplay()
    {
        if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return string.Format("v{0}.{1}", UnityEngine.Application.version, iosBuildNumber);
        }
        else
        {
            return string.Format("v{0}", UnityEngine.Application.version);
        }
    }

    public void CheckForVersion()
    {
        // Cleared first so callers can poll it; it is set again by either callback, or right away
        // when not logged in.
        finishedCheckingForVersion = false;

        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            GetTitleDataRequest request = new GetTitleDataRequest
            {
                Keys = new List<string>()
                {
                    "titleData"
                }
            };

            // On a request error the check just counts as finished and no popup is shown.
            PlayFabClientAPI.GetTitleData(request, OnTitleDataRetrieved, (PlayFabError x) =>
            {
                finishedCheckingForVersion = true;
                return;
            });
        }
        else
        {
            DebugConsole.Log("failed check, player is not logged in");
            finishedCheckingForVersion = true;
        }
    }

    void OnTitleDataRetrieved(GetTitleDataResult p_result)
    {
        // Marked finished before parsing, so callers move on even when the data is missing;
        // OnVersionCheckFailed clears it again.
        finishedCheckingForVersion = true;

        if (p_result != null && p_result.Data != null && p_result.Data.Count > 0 && p_result.Data.ContainsKey("titleData"))
        {
            int buildNumber = 0;
            int versionNumber = 0;
            string buildString = UnityEngine.Application.version;
            string versionString = string.Empty;

            string jsonString = p_result.Data["titleData"];
            // The titleData value is JSON holding the minimum version for each platform.
            TitleData data = UnityEngine.JsonUtility.FromJson<TitleData>(jsonString);

            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    versionString = data.iosVersion;

                    string bString = buildString.Replace(".", string.Empty);
                    string vString = versionString.Replace(".", string.Empty);

                    buildNumber = int.Parse(bString);
                    versionNumber = int.Parse(vString);

                    // Example: running "1.2" against a required "1.10" compares 2 with 10
                    // numerically, returns -1 and opens the update popup.
                    if (CompareVersions(buildString, versionString) < 0)
                    {
                        OnVersionCheckFailed();
                    }
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    versionString = data.androidVersion;

                    string bString = buildString.Replace(".", string.Empty);
                    string vString = versionString.Replace(".", string.Empty);

                    buildNumber = int.Parse(bString);
                    versionNumber = int.Parse(vString);

                    if (CompareVersions(buildString, versionString) < 0)
                    {
                        OnVersionCheckFailed();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits both strings on dots and compares the parts as integers from left to right; a missing
    /// part counts as 0, so "1.2" equals "1.2.0". Returns -1, 0 or 1.
    /// </summary>
    private static int CompareVersions(string a, string b)
    {
        string[] pa = a.Split('.');
        string[] pb = b.Split('.');
        int n = Math.Max(pa.Length, pb.Length);
        for (int i = 0; i < n; i++)
        {
            int x = i < pa.Length ? int.Parse(pa[i]) : 0;
            int y = i < pb.Length ? int.Parse(pb[i]) : 0;
            if (x != y)
            {
                return x < y ? -1 : 1;
            }
        }
        return 0;
    }

    void OnVersionCheckFailed()
    {
        // Put back to false so the check stays unfinished while the new-version popup is open.
        finishedCheckingForVersion = false;
        m_viewController.open<NewVersionPopup>(ViewDefinition.NEW_VERSION_POPUP);
    }

    /// <summary>
    /// Looks only at the main key; an ALT copy on its own does not count as progress.
    /// </summary>
    public bool HasGameProgress()
    {
        string saveData = PlayerPrefs.GetString(GAME_STATE_DATA_FILE, string.Empty);
        if (string.IsNullOrEmpty(saveData))
        {
            return false;
        }

        GameState gameState = JsonUtility.FromJson<GameState>(saveData);
        return gameState != null && gameState.valid;
    }

    /// <summary>
    /// The ALT copy wins only when its valid flag is set. Otherwise the main copy is returned
    /// without a validity check, and null is returned when the main key is empty.
    /// </summary>
    public GameState GetGameProgress()
    {
        string saveData = PlayerPrefs.GetString(GAME_STATE_DATA_FILE_ALT, string.Empty);
        if (!string.IsNullOrEmpty(saveData))
        {
            GameState gameState = JsonUtility.FromJson<GameState>(saveData);
            if (gameState.valid)
            {
                return gameState;
            }
        }

        saveData = PlayerPrefs.GetString(GAME_STATE_DATA_FILE, string.Empty);
        if (string.IsNullOrEmpty(saveData))
        {
            return null;
        }

        GameState state = JsonUtility.FromJson<GameState>(saveData);
        return state;
    }

    public void SaveGameState()
    {
        // Invalidating ALT first makes the next GetGameProgress fall back to the main copy written
        // below.
        ResetAltGameState();

        // A null game state stores an empty string, which HasGameProgress reads as no progress and
        // GetGameProgress turns into null.
        string saveData = m_gameController.gameState != null ? JsonUtility.ToJson(m_gameController.gameState) : string.Empty;
        PlayerPrefs.SetString(GAME_STATE_DATA_FILE, saveData);

        // On Android the values are not flushed here and are left for Unity to write out when it
        // flushes PlayerPrefs.
        if (Application.platform != RuntimePlatform.Android)
        {
            PlayerPrefs.Save();
        }

        DebugConsole.LogFormat("==== SAVED GAME STATE ==== {0}", Time.frameCount);
    }

    /// <summary>
    /// Keeps the stored ALT state but clears its valid flag, so GetGameProgress skips it.
    /// </summary>
    public void ResetAltGameState()
    {
        string saveData = PlayerPrefs.GetString(GAME_STATE_DATA_FILE_ALT, string.Empty);
        if (!string.IsNullOrEmpty(saveData))
        {
            GameState gameState = JsonUtility.FromJson<GameState>(saveData);
            gameState.valid = false;

            PlayerPrefs.SetString(GAME_STATE_DATA_FILE_ALT, JsonUtility.ToJson(gameState));
        }
    }

    public void SetGameProgressDead(bool dead)
    {
        // Needs m_gameController.gameState to be non-null.
        m_gameController.gameState.dead = dead;
        PlayerPrefs.SetString(GAME_STATE_DATA_FILE_ALT, JsonUtility.ToJson(m_gameController.gameState));

        string saveData = PlayerPrefs.GetString(GAME_STATE_DATA_FILE_ALT);
        GameState state = JsonUtility.FromJson<GameState>(saveData);
        // The ALT copy is marked valid only when dead is true, so GetGameProgress picks it only
        // for a dead state.
        state.valid = dead;

        PlayerPrefs.SetString(GAME_STATE_DATA_FILE_ALT, JsonUtility.ToJson(state));
        DebugConsole.LogFormat("==== SAVED GAME STATE [ALT] ==== {0}", Time.frameCount);
    }

	public override void OnApplicationAwake()
	{
		if (!string.IsNullOrEmpty(m_saveFile))
		{
			m_saveFile = Assets.SimpleZip.Zip.Decompress(m_saveFile);
		}

        dataLoaded = false;
        // Reads the local save and starts the login path.
        load();
    }

    void Update()
    {
        if (!dataLoaded)
        {
            return;
        }

        if (m_saveTimer > 0)
        {
            m_saveTimer -= Time.deltaTime;
        }

        // Example: a Save one second after an upload finds 2 seconds left on the timer, so the
        // queued upload goes out about 2 seconds later.
        if (m_saveTimer <= 0 && m_queueSaveToServer)
        {
            if (PlayFabClientAPI.IsClientLoggedIn() && Application.internetReachability != NetworkReachability.NotReachable)
            {
                DebugConsole.LogFormat("====== SAVING TO PLAYFAB FROM QUEUED SAVE ===== {0}", Time.frameCount);
                SaveToPlayfab();
            }
            // The queue is cleared even when the upload was skipped for being offline or logged
            // out; the next Save queues it again.
            m_queueSaveToServer = false;
        }
    }

    public void load()
    {
        // If the game data cannot be initialised, nothing more loads and dataLoaded stays false.
        if (!GDEDataManager.Init("gde_data"))
        {
            Log("Could not load game data correctly!");
            return;
        }
        openLocalSave();

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (IsCloudSaveSetup())
            {
                LoginSolvavanAccount();
            }
            else
            {
                LoginWithDeviceID();
            }
        }
        else
        {
            // Offline, only the local save is used and it counts as loaded at once.
            dataLoaded = true;
        }
    }

    public bool IsCloudSaveSetup()
    {
        // All four account fields must be non-empty before the email login is tried.
        return playerData != null && 
               playerData.solvavanAccountData != null && 
               !string.IsNullOrEmpty(playerData.solvavanAccountData.username) && 
               !string.IsNullOrEmpty(playerData.solvavanAccountData.email) &&
               !string.IsNullOrEmpty(playerData.solvavanAccountData.password) && 
               !string.IsNullOrEmpty(playerData.solvavanAccountData.playFabId);
    }

    void openLocalSave()
    {
        string json = PlayerPrefs.GetString(player_data_file, string.Empty);
        // A fresh save gets timestamp 0, so any cloud copy counts as newer when loadPlayFabData
        // compares them.
        if (string.IsNullOrEmpty(json) || m_resetData)
        {
            playerData = new PlayerData();
            playerData.timestamp = 0;
            json = Assets.SimpleZip.Zip.CompressToString(JsonUtility.ToJson(playerData));
            PlayerPrefs.SetString(player_data_file, json);
        }
        else
        {
            // Uncompressed JSON begins with "{"; anything else is treated as compressed and is
            // decompressed first.
            if (!json.StartsWith("{", StringComparison.Ordinal))
            {
                json = Assets.SimpleZip.Zip.Decompress(json);
            }

            playerData = JsonUtility.FromJson<PlayerData>(json);
        }

        // Runs for both new and loaded data.
        playerData.initialize();
    }

    public void Save()
    {
        if (playerData == null)
        {
            return;
        }

        if (m_stateController == null)
        {
            return;
        }

        // No save while gameplay or loading is running, or before the data has loaded.
        if (m_stateController.currentState == StateDefinition.GAME_UPDATE)
        {
            return;
        }

        if (m_stateController.currentState == StateDefinition.LOADING)
        {
            return;
        }

        if (!dataLoaded)
        {
            return;
        }

        // UTC ticks; loadPlayFabData compares this stamp with the cloud copy's to decide which one
        // is newer.
        playerData.timestamp = DateTime.UtcNow.Ticks;
        // Records whether this save was made without a network connection.
        playerData.solvavanAccountData.offlineProgress = Application.internetReachability == NetworkReachability.NotReachable;

        string json = JsonUtility.ToJson(playerData);
        json = Assets.SimpleZip.Zip.CompressToString(json);

        PlayerPrefs.SetString(player_data_file, json);
        DebugConsole.LogFormat("==== SAVED LOCALLY ==== {0}", Time.frameCount);

        if (Application.platform != RuntimePlatform.Android)
        {
            PlayerPrefs.Save();
        }

        if (!PlayFabClientAPI.IsClientLoggedIn() || Application.internetReachability == NetworkReachability.NotReachable)
        {
            dataLoaded = true;
        }

        // When online, the account is set up but no session exists, the email login is tried
        // again.
        if (IsCloudSaveSetup() && !PlayFabClientAPI.IsClientLoggedIn() && Application.internetReachability != NetworkReachability.NotReachable)
        {
            LoginSolvavanAccount();
        }

        // Update sends this queued upload only when logged in and online.
        m_queueSaveToServer = true;
    }

    /// <summary>
    /// Login the player under the current device ID
    /// </summary>
    public void LoginWithDeviceID()
    {
        // The account is created only on the first login, before any Android device id has been
        // stored; the id is fetched and kept in playerData, which persists it on the next Save.
        if (Application.platform == RuntimePlatform.Android)
        {
            var request = new LoginWithAndroidDeviceIDRequest
            {
                CreateAccount = string.IsNullOrEmpty(playerData.solvavanAccountData.androidDeviceId),
                AndroidDevice = SystemInfo.deviceModel,
                OS = SystemInfo.operatingSystem,
                TitleId = TITLE_ID,
                InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
                {
                    GetUserData = true
                }
            };

            if (string.IsNullOrEmpty(playerData.solvavanAccountData.androidDeviceId))
            {
                playerData.solvavanAccountData.androidDeviceId = getAndroidDeviceId();
            }

            request.AndroidDeviceId = playerData.solvavanAccountData.androidDeviceId;

            PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoggedInSuccessful, OnLoggedInFailed);
        }
        else if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            var request = new LoginWithCustomIDRequest
            {
                CreateAccount = true,
                CustomId = testId,
                TitleId = TITLE_ID,
                InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
                {
                    GetUserData = true
                }
            };

            PlayFabClientAPI.LoginWithCustomID(request, OnLoggedInSuccessful, OnLoggedInFailed);
        }
        else
        {
            dataLoaded = true;
        }
    }

    public void LoginSolvavanAccount()
    {
        Log("LOGGING ON USING THE SOLVAVAN ACCOUNT:" + playerData.solvavanAccountData.email);

        LoginWithEmailAddressRequest request = new LoginWithEmailAddressRequest
        {
            Email = playerData.solvavanAccountData.email,
            Password = playerData.solvavanAccountData.password,
            TitleId = DataController.TITLE_ID,
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
        };
        // User data carries the save record and account info carries the username, and
        // loadPlayFabData reads both.
        request.InfoRequestParameters.GetUserData = true;
        request.InfoRequestParameters.GetUserAccountInfo = true;

        PlayFabClientAPI.LoginWithEmailAddress(request, OnLoggedInSuccessful, OnLoggedInFailed);
    }

    /// <summary>
    /// Stores the new account's name and PlayFab id, then uploads the save under it.
    /// </summary>
    public void CreatedAccount(RegisterPlayFabUserResult p_result)
    {
        Log("Account successfully created");

        playerData.solvavanAccountData.username = p_result.Username;
        playerData.solvavanAccountData.playFabId = p_result.PlayFabId;

        SaveToPlayfab();
    }

    void OnLoggedInSuccessful(LoginResult result)
    {
        // Fires before the cloud data is resolved.
        LoginSuccessful();

        // we need to save if the player is new to create the player data for retrieval later
        if (result.NewlyCreated || 
            result.InfoResultPayload == null || 
            result.InfoResultPayload.UserData == null || 
            !result.InfoResultPayload.UserData.ContainsKey(player_data_file))
        {
            SaveToPlayfab();
        }
        else
        {
            loadPlayFabData(result);
        }
    }

    void OnLoggedInFailed(PlayFabError error)
    {
        Log("LOGIN FAILED");
        OnPlayfabError(error);
    }

    public void SaveToPlayfab()
    {
        // The throttle window starts when the request is sent, not when it completes.
        m_saveTimer = PLAYER_DATA_UPDATE_LIMIT;

        var request = new UpdateUserDataRequest();

        // the password stays on this device: the cloud save is uploaded without it
        string password = playerData.solvavanAccountData.password;
        playerData.solvavanAccountData.password = string.Empty;
        string json = JsonUtility.ToJson(playerData);
        // Restored right after serialising, so the copy in memory keeps the password.
        playerData.solvavanAccountData.password = password;
        json = Assets.SimpleZip.Zip.CompressToString(json);

        request.Data = new Dictionary<string, string>()
        {
            { player_data_file, json }
        };
        // Private permission keeps the record readable only by this player.
        request.Permission = UserDataPermission.Private;

        PlayFabClientAPI.UpdateUserData(request, OnPlayfabSavedData, OnPlayfabError);
    }

    void OnPlayfabSavedData(UpdateUserDataResult p_result)
    {
        dataLoaded = true;
    }
 
    /// <summary>
    /// Merges the cloud save with the local one. If local is newer with the same level and xp,
    /// local is used. If progress differs and the state is neither LOADING nor FLASHLIGHT_SELECT,
    /// the higher cloud level wins and otherwise local does. If the state is one of those two, the
    /// player must choose on a conflict screen.
    /// </summary>
    private void loadPlayFabData(LoginResult result)
    {
        bool loaded = false;
        Dictionary<string, UserDataRecord> dataRecord = result.InfoResultPayload.UserData;
        if (dataRecord == null)
        {
            DebugConsole.Log("Data for {0} is null!");
        }
        
        if (dataRecord.ContainsKey(player_data_file))
        {
            UserDataRecord dataReC = dataRecord[player_data_file];
            string json = dataReC.Value;

            if (!json.StartsWith("{", StringComparison.Ordinal))
            {
                json = Assets.SimpleZip.Zip.Decompress(json);
            }

            PlayerData data = JsonUtility.FromJson<PlayerData>(json);
            // Uploads strip the password, so the cloud copy takes the local one.
            data.solvavanAccountData.password = playerData.solvavanAccountData.password;
            if (playerData.timestamp > data.timestamp)
            {
                DebugConsole.LogFormat("timestamp ={0} onlinesave ={1} state ={2}", playerData.timestamp, data.timestamp, m_stateController.currentState);
                if (playerData.levelData.level == data.levelData.level &&
                    playerData.levelData.xp == data.levelData.xp)
                {
                    data = playerData;
                }
                else if (m_stateController.currentState != StateDefinition.LOADING && m_stateController.currentState != StateDefinition.FLASHLIGHT_SELECT)
                {
                    if (data.levelData.level > playerData.levelData.level)
                    {
                        playerData = data;
                    }
                    else
                    {
                        data = playerData;    
                    } 
                }
            }
            
            // Still true only when both copies differ and the state is LOADING or
            // FLASHLIGHT_SELECT; every other case has already made both sides the same object.
            if (playerData.timestamp > data.timestamp)
            {
                loaded = false;
                if (result != null)
                {
                    data.solvavanAccountData.playFabId = result.PlayFabId;
                    if (result.InfoResultPayload.AccountInfo != null)
                    {
                        data.solvavanAccountData.username = result.InfoResultPayload.AccountInfo.Username;
                    }
                    
                }
                SolvavanConflictingAccountScreen screen = m_viewController.open<SolvavanConflictingAccountScreen>(ViewDefinition.VALROVEL_ACCOUNT_CONFLICT);
                bool local = false;
                List<PlayerData> accounts;
                // The local copy comes first when its level is higher. Otherwise the cloud copy
                // comes first and local is set to true.
                if (playerData.levelData.level > data.levelData.level)
                {
                    accounts = new List<PlayerData> {playerData, data};
                }
                else
                {
                    local = true;
                    accounts = new List<PlayerData> {data, playerData};                
                }

                screen.setAccounts(accounts, local);
                // The player's choice returns through OnLoadedFromConflict.
                screen.LoadedSolvavanAccount += OnLoadedFromConflict;
            }
            else
            {
                playerData = data;
                playerData.initialize();
                playerData.solvavanAccountData.playFabId = result.PlayFabId;
                if (result.InfoResultPayload.AccountInfo != null)
                {
                    playerData.solvavanAccountData.username = result.InfoResultPayload.AccountInfo.Username;
                }
                loaded = true;
            }
        }

        // The merged result is uploaded again so the cloud matches the data now in use.
        if (loaded)
        {
            dataLoaded = true;
            LoadComplete();
            SaveToPlayfab();
        }
    }

    /// <summary>
    /// Applies the copy chosen on the conflict screen and saves it, which also queues an upload.
    /// Audio and views are then cleared and the game restarts through the LOADING state.
    /// </summary>
    void OnLoadedFromConflict(PlayerData p_playerData)
    {
        playerData = p_playerData;
        playerData.initialize();
        dataLoaded = true;
        LoadComplete();
        Save();

        AudioController.StopAll(0f);
        m_viewController.closeAllOpenViews();
        m_stateController.changeState(StateDefinition.LOADING);
    }

    void OnPlayfabError(PlayFabError p_error)
    {
        Log(p_error.GenerateErrorReport(), true);
        // Set even on failure, so the game carries on with local data.
        dataLoaded = true;
        Error(p_error);
    }

    public string m_log;
    /// <summary>
    /// Keeps only the latest message in m_log.
    /// </summary>
    private void Log(string p_log, bool p_error = false)
    {
        m_log = p_log;
    }

    string getAndroidDeviceId()
    {
        // Reads Settings.Secure "android_id" through JNI via the current activity's content
        // resolver, so it works only on an Android device.
        AndroidJavaClass clsUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject objActivity = clsUnity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject objResolver = objActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass clsSecure = new AndroidJavaClass("android.provider.Settings$Secure");

        string deviceId = clsSecure.CallStatic<string>("getString", objResolver, "android_id");
        return deviceId as string;
    }
}
