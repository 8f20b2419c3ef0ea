using System.Collections.Generic;
using CalviNor;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The cloud save: the whole GameSave as a key/value dictionary kept in the Parse user's "data"
/// (ParseController uploads and fetches it). A fetched save replaces the local one when the player
/// asked for it, after a merge or an account switch, or on a fresh install; during the boot it is
/// applied at once, otherwise SetCloudSave applies it and reloads the battle. Autosave uploads every
/// few minutes and when the app goes to the background, while a user is signed in.
/// </summary>
public class PGCloudSavedGameManager : Singleton<PGCloudSavedGameManager>
{
    public delegate void msgCallback(string msg);

    public static event msgCallback SaveGameDataDidSuccessEvent;
    public static event msgCallback SaveGameDataDidFailEvent;

    const float AUTO_SAVE_INTERVAL = 300f;

    string cloudData = string.Empty;

    public void Initialize()
    {
        CancelInvoke("AutoSave");
        InvokeRepeating("AutoSave", AUTO_SAVE_INTERVAL, AUTO_SAVE_INTERVAL);
    }

    void AutoSave()
    {
        if (GameSave.AutoSaveEnabled && SceneInstance<ParseController>.Instance != null && SceneInstance<ParseController>.Instance.IsCurrentUserAvailable)
        {
            UploadToCloud();
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused) AutoSave();
    }

    public Dictionary<string, string> GetGameSaveInDictionary()
    {
        GameSave.Save();
        return GameSave.ToDictionary();
    }

    /// <summary>
    /// Uploads the save; without a signed-in user it fails at once.
    /// </summary>
    public void UploadToCloud()
    {
        if (SceneInstance<ParseController>.Instance != null && SceneInstance<ParseController>.Instance.IsCurrentUserAvailable)
        {
            SceneInstance<ParseController>.Instance.BackupData();
        }
        else
        {
            SaveGameDataDidFail("No user is signed in.");
        }
    }

    public void SaveGameDataDidSuccess(string msg)
    {
        Debug.Log("CloudSave: " + msg);
        if (SaveGameDataDidSuccessEvent != null) SaveGameDataDidSuccessEvent(msg);
    }

    public void SaveGameDataDidFail(string msg)
    {
        Debug.Log("CloudSave: " + msg);
        if (SaveGameDataDidFailEvent != null) SaveGameDataDidFailEvent(msg);
    }

    public void FetchSavedGamesDidSuccess(string data)
    {
        cloudData = data;
        ParseController parse = SceneInstance<ParseController>.Instance;
        Dictionary<string, string> save = Parse();
        string isNew;
        bool freshInstall = GameSave.IsNewGame && save != null && save.TryGetValue("IS_NEW_GAME", out isNew) && isNew == "0";
        if (save == null || (!parse.UserConsent && !parse.IsMerge && parse.IsSameAccount && !freshInstall)) return;
        Debug.Log("CloudSave: restoring the fetched save.");
        parse.UserConsent = false;
        parse.IsMerge = false;
        if (parse.IsInitialization && InitGame.Instance != null)
        {
            GameSave.ResetHeroLevelDict();
            SetGameSave();
        }
        else
        {
            new GameObject("SetCloudSave").AddComponent<SetCloudSave>();
        }
    }

    public void FetchSavedGamesDidFail(string msg)
    {
        Debug.Log("CloudSave: " + msg);
    }

    public void PlayerNotAuthenticated(string msg)
    {
        SceneInstance<ParseController>.Instance.ShowAlertPopup("txt_login_fail", msg, null);
    }

    /// <summary>
    /// Replaces the local save with the fetched one.
    /// </summary>
    public void SetGameSave()
    {
        Dictionary<string, string> save = Parse();
        if (save != null) GameSave.FromDictionary(save);
    }

    Dictionary<string, string> Parse()
    {
        if (string.IsNullOrEmpty(cloudData)) return null;
        try
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(cloudData);
        }
        catch (JsonException e)
        {
            Debug.Log("CloudSave: unreadable save. " + e.Message);
            return null;
        }
    }
}
